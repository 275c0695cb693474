using core.utilities;
using DarkTonic.MasterAudio;
using Game;
using Game.Database;
using Game.UI;
using Player;
using TMPro;
using UnityEngine;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The _preload scene (build index 0): the managers kept across every scene and the loader that
    /// goes on to the main menu. Kept roots (DDOL): "_gamemanager" (GameManager, ScoreManager,
    /// AudioManager, SongManager, PauseController, InputManager, SceneChange, PlayerManager,
    /// PlayerSaveManager), "Localization" (PlayerSettingsController, LocalizationReader),
    /// "DatabaseManager" (the Players* components and SecurityKeyChecker) and "MasterAudio" (the
    /// sound groups: a scene that needs a group with a longer clip adds it under this object).
    /// </summary>
    internal static class PreloadScene
    {
        public static void Build()
        {
            BuildGameManager();
            BuildLocalization();
            BuildDatabaseManager();
            BuildMasterAudio();

            // PlayerSettingsController fills the option menus of the scene's Referencer; this
            // scene has none to fill.
            Node("Referencer").AddComponent<ObjectReference>();

            // Kept too: the idle demo counts the time without input in every scene.
            Node("AwayFromKeyboard").AddComponent<Demos.AwayFromKeyboardLaunchVideo>();

            Node("SceneLoader").AddComponent<LoadNextScene>().Scene = core.configs.Scenes.MainMenuScreen;
        }

        //The sound groups whose playing is checked (button sounds, pause ambiance) and the menu's
        //own; the logo audio lasts as long as the logo video
        private static void BuildMasterAudio()
        {
            Node("MasterAudio").AddComponent<MasterAudio>().gameObject.AddComponent<DDOL>();

            SoundGroup("IxneFen_Logo_Audio", 3f);
            SoundGroup("MainMenu_Theme", 120f);
            SoundGroup("Loading", 2f);
            SoundGroup("Option_Click", 0.5f);
            SoundGroup("Accept_Button", 0.5f);
            SoundGroup("Cancel_Action", 0.5f);
            SoundGroup("Reached_MenuEnd", 0.5f);
            SoundGroup("SFX_Change", 0.5f);
            // The pause menu's ambiance, checked before it is started again.
            SoundGroup("Pause_Ambiance", 30f);
        }

        private static void BuildGameManager()
        {
            var gameManagerObject = Node("_gamemanager");
            gameManagerObject.AddComponent<DDOL>();

            var gameManager = gameManagerObject.AddComponent<GameManager>();
            gameManager.EnemyFinalOpacity = 0.3f;
            gameManager.LatinFont = Placeholder<TMP_FontAsset>("LatinFont");
            gameManager.LatinBoldFont = Placeholder<TMP_FontAsset>("LatinBoldFont");
            gameManager.LatinDangerFont = Placeholder<TMP_FontAsset>("LatinDangerFont");
            gameManager.LatinSpreeFont = Placeholder<TMP_FontAsset>("LatinSpreeFont");
            gameManager.MainMenuFont = Placeholder<TMP_FontAsset>("MainMenuFont");
            gameManager.CyrillicFont = Placeholder<TMP_FontAsset>("CyrillicFont");
            gameManager.CyrillicSpreeFont = Placeholder<TMP_FontAsset>("CyrillicSpreeFont");
            gameManager.ChiJapFont = Placeholder<TMP_FontAsset>("ChiJapFont");
            gameManager.ChiJapSpreeFont = Placeholder<TMP_FontAsset>("ChiJapSpreeFont");
            gameManager.KorFont = Placeholder<TMP_FontAsset>("KorFont");
            gameManager.KorSpreeFont = Placeholder<TMP_FontAsset>("KorSpreeFont");
            gameManager.LatinFontMat = FontMaterial("LatinFontMat");
            gameManager.LatinBoldFontMat = FontMaterial("LatinBoldFontMat");
            gameManager.CyrillicFontMat = FontMaterial("CyrillicFontMat");
            gameManager.ChiJapFontMat = FontMaterial("ChiJapFontMat");
            gameManager.KorFontMat = FontMaterial("KorFontMat");

            // Play's scoring: a chain counts as a spree past SpreeMinimum perfect hits; a hit whose
            // x is within GoodMargin sections of the aim point's is perfect, else good; every
            // hold body is worth EnemyBBodiesScore a sector, a bomb BombScore.
            var scoreManager = gameManagerObject.AddComponent<ScoreManager>();
            scoreManager.SpreeMinimum = 4;
            scoreManager.GoodMargin = 1.5f;
            scoreManager.PerfectMargin = 0.5f;
            scoreManager.EnemyBBodiesScore = 5;
            scoreManager.BombScore = 50;
            gameManagerObject.AddComponent<AudioManager>();
            gameManagerObject.AddComponent<SongManager>();
            gameManagerObject.AddComponent<PauseController>();

            var inputManager = gameManagerObject.AddComponent<InputManager>();
            inputManager.MainCursor = Placeholder<Texture2D>("MainCursor");
            inputManager.TextCursor = Placeholder<Texture2D>("TextCursor");
            // Shooting is on: only PlayerManager's shoot delay turns it off for a while.
            inputManager.CanShoot = true;

            gameManagerObject.AddComponent<SceneChange>();
            gameManagerObject.AddComponent<PlayerManager>();
            gameManagerObject.AddComponent<PlayerSaveManager>();
        }

        private static void BuildLocalization()
        {
            var localization = Node("Localization");
            localization.AddComponent<DDOL>();

            var settingsController = localization.AddComponent<PlayerSettingsController>();
            var localizationReader = localization.AddComponent<LocalizationReader>();
            settingsController.LocalizationReader = localizationReader;
            localizationReader.PlayerSettingsController = settingsController;
        }

        private static void BuildDatabaseManager()
        {
            var databaseManager = Node("DatabaseManager");
            databaseManager.AddComponent<DDOL>();

            databaseManager.AddComponent<PlayersChecker>();
            databaseManager.AddComponent<PlayersInserter>();
            databaseManager.AddComponent<PlayersUpdater>();
            databaseManager.AddComponent<PlayersLoader>();
            databaseManager.AddComponent<SecurityKeyChecker>();
        }
    }
}
