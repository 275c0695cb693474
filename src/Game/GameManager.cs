using System.Collections;
using AlmostEngine.Screenshot;
using Code.Scripts.Menus;
using core;
using core.utilities;
using DG.Tweening;
using Enemies;
using Menus;
using Music;
using Player;
using TMPro;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The game's state across scenes: the scene on, the mode played, pause and focus, the end of
    /// a run, the menu and input flags, the enemy timings, the language and its fonts. It sits on
    /// "_gamemanager" in _preload, next to ScoreManager, AudioManager, SongManager and
    /// PauseController; the object is kept across scene loads (DDOL), so every flag lives on from
    /// scene to scene until something sets it again.
    /// It also carries out the end of a run: the game over, finished song and finished game
    /// screens, the bombs, the danger alert, the camera zoom of a spree and the theme unlocks.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private const string ModeDefault = "Default";
        private const string ModePlus = "Plus";
        private const string ModeNotPlaying = "NotPlaying";

        /// <summary>
        /// Enemy timings of the first themes; NextTheme shortens them on later themes.
        /// </summary>
        private const float DefaultEnemyWaitMoveTime = 1.2f;
        private const float DefaultEnemyTransitionTime = 2.8f;
        private const float DefaultEnemyBTransitionTime = 1.85f;

        /// <summary>
        /// The final song, the one after the last theme, whose end finishes the game.
        /// </summary>
        private const int FinalSong = 12;
        private const int LastTheme = 11;

        /// <summary>
        /// BackgroundFade's fades to black take 2 s; the end screens are swapped in once the
        /// screen is black.
        /// </summary>
        private const float BlackFadeTime = 2f;
        /// <summary>
        /// The recap joins the finished song screen once its title has started to grow.
        /// </summary>
        private const float RecapDelay = 1f;
        private const float CameraZoomTime = 0.45f;

        [Header("Scene and run")]
        public string OnScene;
        public bool OnPause;
        public bool OnReload;
        public bool GameHasEnded;
        public bool OnFinishedSong;
        public bool OnFinishedGame;

        [Header("Menus and input")]
        public bool InputEnabled = true;
        public bool SkipEnabled;
        public bool LogoWasShown;
        public bool Synchronized;

        [Header("Enemies")]
        public float EnemyWaitMoveTime = DefaultEnemyWaitMoveTime;
        public float EnemyTransitionTime = DefaultEnemyTransitionTime;
        public float EnemyBTransitionTime = DefaultEnemyBTransitionTime;
        /// <summary>
        /// Opacity a note (and an arc) fades to once the sweep has passed it.
        /// </summary>
        public float EnemyFinalOpacity;
        /// <summary>
        /// Opacity of a note that another note in front of it keeps from being hit.
        /// </summary>
        public float EnemyMissedOpacity = 0.5f;

        /// <summary>
        /// Index of the language, in LocalizationReader's order: 5 and 9 use the Cyrillic fonts,
        /// 6 and 7 the Chinese and Japanese ones, 8 the Korean ones, the rest the Latin ones.
        /// </summary>
        [Header("Language")]
        public int CurrentActiveLanguage;
        public TMP_FontAsset LatinFont;
        public TMP_FontAsset LatinBoldFont;
        public TMP_FontAsset LatinDangerFont;
        public TMP_FontAsset LatinSpreeFont;
        public TMP_FontAsset MainMenuFont;
        public TMP_FontAsset CyrillicFont;
        public TMP_FontAsset CyrillicSpreeFont;
        public TMP_FontAsset ChiJapFont;
        public TMP_FontAsset ChiJapSpreeFont;
        public TMP_FontAsset KorFont;
        public TMP_FontAsset KorSpreeFont;
        public Material LatinFontMat;
        public Material LatinBoldFontMat;
        public Material CyrillicFontMat;
        public Material ChiJapFontMat;
        public Material KorFontMat;

        /// <summary>
        /// Full path of the last finished game capture, "" until one is taken. ShareManager
        /// deletes the file.
        /// </summary>
        [Header("Share")]
        public string LastCapturedImage = "";

        private string _modePlaying = ModeNotPlaying;
        private bool _hasFocus = true;
        private float _cameraSize;
        private Tween _cameraTween;

        private PauseController _pauseController;
        private ScoreManager _scoreManager;

        #region Basics

        private void Awake()
        {
            _pauseController = GetComponent<PauseController>();
            _scoreManager = GetComponent<ScoreManager>();

            // Other managers on this object read OnScene in their own Awake.
            SetSceneOn();

            EventDispatcher.GameOverEvent += GameOver;
            EventDispatcher.FinishedSongEvent += FinishSong;
            EventDispatcher.GameEndedEvent += FinishGame;
        }

        private void Start()
        {
            EventDispatcher.SceneChangeEvent += SetNewScene;
            SetNewScene();
        }

        private void OnDestroy()
        {
            EventDispatcher.GameOverEvent -= GameOver;
            EventDispatcher.FinishedSongEvent -= FinishSong;
            EventDispatcher.GameEndedEvent -= FinishGame;
            EventDispatcher.SceneChangeEvent -= SetNewScene;
        }

        /// <summary>
        /// Runs for the first scene and after every scene load.
        /// </summary>
        private void SetNewScene()
        {
            SetSceneOn();

            // A finished song or game belongs to the scene it happened in.
            OnFinishedSong = false;
            OnFinishedGame = false;

            // The zoom of a spree starts from the size the scene's camera comes with. Scenes
            // without a camera have no zoom.
            _cameraTween.Kill();
            var sceneCamera = Camera.main;
            if (sceneCamera != null) _cameraSize = sceneCamera.orthographicSize;

            // The language file fills the texts of the new scene and the settings fill its option
            // menus.
            var settingsController = Finder.FindPlayerSettingsController();
            if (settingsController != null) settingsController.LocalizationReader.StartLocalizationReader();
        }

        /// <summary>
        /// Takes OnScene from the active scene.
        /// </summary>
        public void SetSceneOn()
        {
            OnScene = ScenesHandler.GetCurrentScene().name;
        }

        /// <summary>
        /// Sets a new run going: the end flags are cleared and the enemy timings go back to those
        /// of the first themes. Called before the sonar scene is loaded to play.
        /// </summary>
        public void RestartGame()
        {
            GameHasEnded = false;
            OnFinishedSong = false;
            OnFinishedGame = false;

            EnemyWaitMoveTime = DefaultEnemyWaitMoveTime;
            EnemyTransitionTime = DefaultEnemyTransitionTime;
            EnemyBTransitionTime = DefaultEnemyBTransitionTime;
        }

        #endregion

        #region Mode

        /// <summary>
        /// "Default" for the themes run, "Plus" for Mode Plus, "NotPlaying" from the main menu on.
        /// </summary>
        public string GetModePlaying()
        {
            return _modePlaying;
        }

        public void SetModeDefault()
        {
            _modePlaying = ModeDefault;
        }

        public void SetModePlus()
        {
            _modePlaying = ModePlus;
        }

        public void SetModeNotPlaying()
        {
            _modePlaying = ModeNotPlaying;
        }

        #endregion

        #region Focus and pause

        /// <summary>
        /// Losing the focus pauses the game, as the pause menu would; coming back leaves it paused.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            SetFocus(hasFocus);

            if (!hasFocus) SetPause(true);
        }

        public bool HasFocus()
        {
            return _hasFocus;
        }

        public void SetFocus(bool focus)
        {
            _hasFocus = focus;
        }

        /// <summary>
        /// Opens or closes the pause menu. PauseController opens it only in the sonar scene and the
        /// tutorial; once the run has ended there is nothing left to pause.
        /// </summary>
        public void SetPause(bool pause)
        {
            if (pause == OnPause || GameHasEnded || OnFinishedSong) return;

            if (pause)
                _pauseController.OpenPauseContainer();
            else
                _pauseController.ClosePauseContainer();
        }

        #endregion

        #region Input

        /// <summary>
        /// Stops the menus from taking input, for instance while an unlock animation plays.
        /// </summary>
        public void BlockInput()
        {
            InputEnabled = false;
            InputHandler.SetInputState(false);
        }

        public void UnBlockInput()
        {
            InputEnabled = true;
            InputHandler.SetInputState(true);
        }

        #endregion

        #region End of a run

        /// <summary>
        /// A note reached the centre with no shield left. In the tutorial the stage is played
        /// again; elsewhere the run ends: the scores are handed to the save, every note is shown
        /// and the screen fades to the game over screen.
        /// </summary>
        private void GameOver()
        {
            if (GameHasEnded) return;

            // Faded out by the tutorial's repeat or by the fade to black.
            AudioHelper.LaunchTheme("Screen_Glitch");

            if (OnScene == "Tutorial")
            {
                // The note bursts at the centre, which also lets the next one hit the player.
                ExplodeBombOnReachingCenter();
                EventDispatcher.OnResetSpin();
                return;
            }

            GameHasEnded = true;

            AchievementsManager.AddDied();
            EventDispatcher.OnShowAllEnemies();
            if (_modePlaying == ModeDefault) EventDispatcher.OnSetNextLevelOn();

            // The loading screen stays until PlayerSaveManager reports the end of its requests
            // (GameOverFinishedRequests, which NextTheme listens to).
            var objectReference = Finder.FindObjectReference();
            Finder.FindSaveManager().CheckGameOverScores();
            objectReference.LoadingCanvas.SetActive(true);
            objectReference.LoadingServerManager.ShowLoading();

            objectReference.BlackBackground.FadeInBlackGameOver();
        }

        /// <summary>
        /// Started by BackgroundFade.FadeInBlackGameOver: once the screen is black the game over
        /// screen replaces the HUD and the black fades out again.
        /// </summary>
        public IEnumerator ShowGameOverSubElements()
        {
            yield return WaitForBlackScreen();

            var objectReference = Finder.FindObjectReference();
            objectReference.HudView.SetActive(false);
            objectReference.GameOverScreen.SetActive(true);
            SetFinalScores(objectReference.ScoreValueGameOver, objectReference.HighscoreValueGameOver);
            objectReference.GameOverScreen.GetComponentInChildren<GameOverShower>().StartGameOverScreen();

            yield return objectReference.BlackBackground.FadeOutBlack();
        }

        /// <summary>
        /// A theme that was already unlocked has been played to its end (or the final song, whose
        /// screen is the finished game one). NextTheme hands the scores over at the song's end.
        /// </summary>
        private void FinishSong()
        {
            if (FindObjectOfType<NextTheme>().ActiveSong == FinalSong) return;

            OnFinishedSong = true;
            if (_modePlaying == ModeDefault) EventDispatcher.OnSetNextLevelOn();

            var blackBackground = Finder.FindObjectReference().BlackBackground;
            blackBackground.FadeInBlackFinishedSong();
            // Run by the scene's object, so that leaving the scene stops it.
            blackBackground.StartCoroutine(ShowFinishedSongScreen());
        }

        private IEnumerator ShowFinishedSongScreen()
        {
            yield return WaitForBlackScreen();

            var objectReference = Finder.FindObjectReference();
            objectReference.HudView.SetActive(false);
            objectReference.FinishedSongMenu.SetActive(true);
            SetFinalScores(objectReference.ScoreValueFinishedSong, objectReference.HighscoreValueFinishedSong);

            yield return objectReference.BlackBackground.FadeOutBlackFinishedSong();
        }

        /// <summary>
        /// Started by BackgroundFade.FadeOutBlackFinishedSong as the black clears: the finished
        /// song screen shows its title, scores and buttons, then the theme's recap.
        /// </summary>
        public IEnumerator ShowFinalDataFinishedSong()
        {
            var finishedSongShower = Finder.FindObjectReference().FinishedSongMenu
                .GetComponentInChildren<FinishedSongShower>();
            finishedSongShower.StartFinishedSongScreen();

            var startTime = Time.time;
            while (Time.time < startTime + RecapDelay)
            {
                yield return null;
            }

            finishedSongShower.ShowRecap();
        }

        /// <summary>
        /// The final song has ended: the game is finished. NextTheme saves Mode Plus as unlocked
        /// and hands the scores over.
        /// </summary>
        private void FinishGame()
        {
            // Only the end of the final song finishes the game.
            if (GameHasEnded || FindObjectOfType<NextTheme>().ActiveSong != FinalSong) return;

            GameHasEnded = true;
            OnFinishedGame = true;

            Finder.FindObjectReference().BlackBackground.FadeInBlackFinishedGame();
        }

        /// <summary>
        /// Started by BackgroundFade.FadeInBlackFinishedGame: once the screen is black the finished
        /// game screen replaces the HUD, and as the black clears the submarine appears and the
        /// screen is captured (CaptureFinishedGame).
        /// </summary>
        public IEnumerator ShowFinishedGameSubElements()
        {
            yield return WaitForBlackScreen();

            var objectReference = Finder.FindObjectReference();
            objectReference.HudView.SetActive(false);
            objectReference.FinishedGameMenu.SetActive(true);
            SetFinalScores(objectReference.ScoreValueFinishedGame, objectReference.HighscoreValueFinishedGame);
            objectReference.FinishedGameMenu.GetComponentInChildren<FinishedGameShower>().StartFinishedGameScreen();

            yield return objectReference.BlackBackground.FadeOutBlackFinishedGame();
        }

        /// <summary>
        /// Captures the finished game screen for sharing and keeps the file's path in
        /// LastCapturedImage.
        /// </summary>
        public IEnumerator CaptureFinishedGame()
        {
            var screenshotManager = FindObjectOfType<ScreenshotManager>();

            yield return screenshotManager.CaptureAllCoroutine();

            LastCapturedImage = screenshotManager.m_Config.GetFirstActiveResolution().m_FileName;
        }

        private static IEnumerator WaitForBlackScreen()
        {
            var startTime = Time.time;
            while (Time.time < startTime + BlackFadeTime)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The run's score and the best score of what was played: the theme's in Default mode,
        /// the Plus highscore in Mode Plus. The scores may reach the save only after this, so the
        /// run's score counts as well.
        /// </summary>
        private void SetFinalScores(GameObject scoreValue, GameObject highscoreValue)
        {
            var score = Finder.FindPlayerManager().Score;
            var highscore = Mathf.Max(score, GetSavedHighscore());

            scoreValue.GetComponent<TextMeshProUGUI>().text = TextUtils.GetScoreText(score.ToString());
            highscoreValue.GetComponent<TextMeshProUGUI>().text = TextUtils.GetHighScoreText(highscore.ToString());
        }

        private int GetSavedHighscore()
        {
            if (_modePlaying == ModePlus) return Finder.FindPlayerManager().Highscore;

            // The final song counts as the last theme, as in the save. Entries are
            // "number:score:star;".
            var theme = Mathf.Min(FindObjectOfType<NextTheme>().ActiveSong, LastTheme);
            var themesInfo = Finder.FindSaveManager().GetThemesInfo().Split(';');
            return int.Parse(themesInfo[theme].Split(':')[1]);
        }

        #endregion

        #region Bombs and danger

        /// <summary>
        /// A bomb of the song's Master track: every note on the radar bursts (or, without
        /// animation, fades out), arcs are hidden, and the notes it took are scored as perfect hits
        /// on top of the bomb's own score.
        /// </summary>
        public void ExplodeGenericBomb(bool withoutAnimation)
        {
            var enemyGeneration = Finder.FindEnemiesHolder();
            var explodedEnemies = CountEnemiesOnRadar(enemyGeneration);

            if (withoutAnimation)
                enemyGeneration.AssignAllBeatsToPoolNoAnimation();
            else
                enemyGeneration.AssignAllBeatsToPool();

            EventDispatcher.OnGenericBomb();

            _scoreManager.AddBombScore(explodedEnemies * (int) ScoreManager.ScoreSections.EXCELLENT);
            _scoreManager.UpdateScore();
        }

        /// <summary>
        /// Arc bodies are drawn by their arc and are not counted as notes.
        /// </summary>
        private static int CountEnemiesOnRadar(EnemyGeneration enemyGeneration)
        {
            var count = 0;
            foreach (var enemy in enemyGeneration.BeatsInRadar)
            {
                if (enemy == null || enemy.IsDead || enemy.EnemyBTag == "body") continue;
                count++;
            }

            return count;
        }

        /// <summary>
        /// A note reached the centre and a shield took it: the notes in the inner rings burst with
        /// it, the arcs whose tail is gone are hidden, and the player can be hit again.
        /// </summary>
        public void ExplodeBombOnReachingCenter()
        {
            // Also clears PlayerManager.BeingHit.
            Finder.FindEnemiesHolder().AssignAllBeatsToPoolOnReachCenter();
            EventDispatcher.OnCenterBomb();
        }

        /// <summary>
        /// A note is on the danger ring, about to hit the player.
        /// </summary>
        public void DangerAlertIn()
        {
            Finder.FindObjectReference().DangerAlertImage.Play("dangeralert_in");
        }

        #endregion

        #region Camera

        /// <summary>
        /// Zooms in by the spree's tension (ScoreManager.Tension, up to about 0.37 units of the
        /// camera's size).
        /// </summary>
        public void ChangeCameraSize()
        {
            TweenCameraSize(_cameraSize - _scoreManager.Tension);
        }

        /// <summary>
        /// Zooms back to the size the scene's camera came with.
        /// </summary>
        public void ResetCameraSize()
        {
            TweenCameraSize(_cameraSize);
        }

        private void TweenCameraSize(float size)
        {
            var sceneCamera = Camera.main;

            // A new zoom replaces the one still running.
            _cameraTween.Kill();
            _cameraTween = DOTween.To(() => sceneCamera.orthographicSize, x => sceneCamera.orthographicSize = x,
                size, CameraZoomTime);
        }

        #endregion

        #region Theme unlocks

        /// <summary>
        /// Marks a theme as newly unlocked, so that the next time the themes selector opens it moves
        /// to that theme and plays its unlock animation.
        /// </summary>
        public static void SetNewUnlockedTheme(int theme)
        {
            PlayerPrefs.SetInt("ShowUnlocked", 1);
            PlayerPrefs.SetInt("ShowTheme", theme);
        }

        /// <summary>
        /// The first theme has been played: from now on Play opens the themes selector. The choice
        /// is saved at once.
        /// </summary>
        public void UnlockThemesSelector()
        {
            Finder.FindPlayerManager().SetShowSelectorOn(true);
        }

        #endregion
    }
}
