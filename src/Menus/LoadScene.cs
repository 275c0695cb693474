/*
 * Turns a scene name from the menus into a Loader call, first writing the PlayerPrefs keys that
 * the target scene reads. It then resets the GameManager's pause, reload and game-ended flags and
 * the save manager's pending request flags. FinishedTutorial chooses its destination from
 * TutorialFromMenu, and ReloadSonarScene reloads the Sonar scene, either keeping or resetting the
 * stored level.
 */
using UnityEngine;
using core;
using core.configs;
using Game;
using Music;
using Player;

namespace Menus
{
    public class LoadScene : MonoBehaviour
    {
        private PlayerSaveManager _playerSaveManager;
        private PlayerManager _playerManager;
        private NextTheme _nextTheme;

        private void Start()
        {
            _playerSaveManager = core.utilities.Finder.FindSaveManager();
            _playerManager = core.utilities.Finder.FindPlayerManager();
            _nextTheme = FindObjectOfType<NextTheme>();
        }

        public void LoadNewScene(string scene)
        {
            var gameManager = core.utilities.Finder.FindGameManager();
            // A name that matches no case loads nothing, but the flag resets after the switch
            // still run.
            switch (scene)
            {
                case "MainMenuScene":
                    Loader.GoToScene(Scenes.Order.MainMenuScene);
                    break;
                case "CreditsScene":
                    Loader.GoToScene(Scenes.Order.CreditsScene);
                    break;
                case "SynchScene":
                    // A save-manager synch setting of 1 leads toward gameplay: to the Sonar scene
                    // once the tutorial is finished, otherwise into the tutorial. Any other value
                    // sends the player to the synch scene first.
                    if (_playerSaveManager.GetSynchSettings() == 1)
                    {
                        if (_playerSaveManager.GetFinishedTutorial())
                        {
                            // LevelOn is reset to 0 only when the theme selector is not shown.
                            if (!_playerManager.ShowThemesSelector)
                            {
                                PlayerPrefs.SetInt("LevelOn", 0);
                            }
                            gameManager.RestartGame();
                            Loader.GoToScene(Scenes.Order.SonarScene);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("LevelOn", 0);
                            // TutorialFromMenu 0 marks a tutorial entered on the way to play;
                            // FinishedTutorial then saves completion and continues toward the
                            // Sonar scene.
                            PlayerPrefs.SetInt("TutorialFromMenu", 0);
                            Loader.GoToScene(Scenes.Order.TutorialScene);
                        }
                    }
                    else
                    {
                        Loader.GoToScene(Scenes.Order.SynchScene);
                    }
                    break;
                case "SynchSceneSpecial":
                    Loader.GoToScene(Scenes.Order.SynchScene);
                    break;
                case "SynchSceneOnly":
                    // Stores a synching setting of 1 before opening the synch scene.
                    Settings.SaveSynchingSetting(1);
                    Loader.GoToScene(Scenes.Order.SynchScene);
                    break;
                case "SonarScene":
                    // This case reads Settings rather than the save manager, and with a synching
                    // setting of 1 it returns to the main menu instead of starting play.
                    if (Settings.GetSynchingSetting() == 1)
                    {
                        Loader.GoToScene(Scenes.Order.MainMenuScene);
                    }
                    else
                    {
                        if (_playerSaveManager.GetFinishedTutorial())
                        {
                            gameManager.RestartGame();
                            Loader.GoToScene(Scenes.Order.SonarScene);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("TutorialFromMenu", 0);
                            PlayerPrefs.SetInt("LevelOn", 0);
                            Loader.GoToScene(Scenes.Order.TutorialScene);
                        }
                    }

                    break;
                case "Ranking":
                    Loader.GoToScene(Scenes.Order.RankingScene);
                    break;
                case "Tutorial":
                    PlayerPrefs.SetInt("LevelOn", 0);
                    // TutorialFromMenu 1 makes FinishedTutorial return to the main menu without
                    // saving completion.
                    PlayerPrefs.SetInt("TutorialFromMenu", 1);
                    Loader.GoToScene(Scenes.Order.TutorialScene);
                    break;
            }
            gameManager.GameHasEnded = false;
            gameManager.OnPause = false;
            gameManager.OnReload = false;
            gameManager.SetSceneOn();
            _playerSaveManager.CheckingGameOverPetition = false;
            _playerSaveManager.CheckingInGamePetition = false;
        }
        public void FinishedTutorial()
        {
            // Turns attacking back on before leaving the tutorial.
            InputHandler.AttackEnabled = true;
            if (PlayerPrefs.GetInt("TutorialFromMenu") == 0)
            {
                // Completion is saved before LoadNewScene reaches the SonarScene case. Its
                // GetFinishedTutorial check then goes to the Sonar scene rather than back into the
                // tutorial, unless the synching setting is 1.
                _playerSaveManager.SaveFinishedTutorial(true);
                _playerSaveManager.UpdateCurrentPlayer();
                PlayerPrefs.SetInt("LevelOn", 0);
                LoadNewScene("SonarScene");
            }
            else
            {
                PlayerPrefs.SetInt("LevelOn", 0);
                LoadNewScene("MainMenuScene");
            }
        }

        public void ReloadSonarScene()
        {
            var gameManager = core.utilities.Finder.FindGameManager();
            // In the Default mode the stored level is kept, except that 12 becomes 11; for
            // example, LevelOn 12 is written back as 11 to both LevelOn and LevelOnDefault. Other
            // modes reset both keys to 0.
            if (gameManager.GetModePlaying() == "Default")
            {
                var currentLevel = PlayerPrefs.GetInt("LevelOn");
                if (currentLevel == 12)
                {
                    currentLevel = 11;
                }
                PlayerPrefs.SetInt("LevelOn", currentLevel);
                PlayerPrefs.SetInt("LevelOnDefault", currentLevel);
            }
            else
            {
                PlayerPrefs.SetInt("LevelOn", 0);
                PlayerPrefs.SetInt("LevelOnDefault", 0);
            }

            gameManager.RestartGame();
            Loader.GoToScene(Scenes.Order.SonarScene);
            // LoadNewScene clears OnReload, but this path sets it to true.
            gameManager.OnReload = true;
            gameManager.GameHasEnded = false;
            gameManager.OnPause = false;
            gameManager.SetSceneOn();
            _playerSaveManager.CheckingGameOverPetition = false;
            _playerSaveManager.CheckingInGamePetition = false;
        }
    }
}
