/*
 * Moves the game from one theme (song) to the next when song, game and game-over events fire,
 * keeping ActiveSong, the player skin, saved level prefs, enemy timings and achievements in step.
 * Start subscribes handlers to EventDispatcher and OnDestroy removes the same set. EndSong is the
 * main path: it records achievements for the song just finished, then either advances ActiveSong
 * or, in Default mode with the next theme already unlocked, only shows loading. Advancing switches
 * playlist controllers, swaps the loaded Koreography and has ThemeManager load the new theme.
 */
using System.Text;
using core;
using static core.configs.Names;
using core.utilities;
using Game;
using Player;
using UnityEngine;

namespace Music
{
    public class NextTheme : MonoBehaviour
    {
        /// <summary>
        /// Index of the current theme. Each place here that changes it also sets the player skin to
        /// ActiveSong + 1, and EndGame acts only when it is 12.
        /// </summary>
        public int ActiveSong;

        public ObjectReference ObjectReference;
        public ThemeReferencer ThemeReferencer;
        public ThemeManager ThemeManager;
        public PlaylistManager PlaylistManager;

        public VfxAnimationsPlayer VfxAnimationsPlayer;

        public bool NextThemeIsUnlocked;
        public bool IsFinalThemeTransition;

        public bool FinishedGame;

        private EffectsController _effectsController;
        private PlayerSaveManager _playerSaveManager;

        private GameManager _gameManager;
        private PlayerManager _playerManager;

        private int _consecutiveLevelsCount;

        private bool _hitOnLevel;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();
            _playerManager = Finder.FindPlayerManager();
            _effectsController = FindObjectOfType<EffectsController>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();


            EventDispatcher.SongEndedEvent += EndSong;
            EventDispatcher.GameEndedEvent += EndGame;
            EventDispatcher.GameOverEvent += CheckUnlockThemesSelector;
            EventDispatcher.GameOverFinishedRequestsEvent += HideLoading;

            EventDispatcher.SetNextLevelOnEvent += SetNextLevelOn;
            EventDispatcher.TransitionNoteEvent += PlayTransitionNote;

            EventDispatcher.ShieldHitEvent += HitByShield;

            _consecutiveLevelsCount = 0;
            _hitOnLevel = false;
            FinishedGame = false;

            // In the tutorial the theme starts at index 0, with skin 1, and that level is saved
            // under LevelOn.
            if (_gameManager.OnScene == "Tutorial")
            {
                ActiveSong = 0;
                _playerManager.Skin = ActiveSong + 1;
                PlayerPrefs.SetInt("LevelOn", ActiveSong);
            }
        }

        private void OnDestroy()
        {
            EventDispatcher.SongEndedEvent -= EndSong;
            EventDispatcher.GameEndedEvent -= EndGame;
            EventDispatcher.GameOverEvent -= CheckUnlockThemesSelector;
            EventDispatcher.GameOverFinishedRequestsEvent -= HideLoading;

            EventDispatcher.SetNextLevelOnEvent -= SetNextLevelOn;
            EventDispatcher.TransitionNoteEvent -= PlayTransitionNote;

            EventDispatcher.ShieldHitEvent -= HitByShield;
        }

        private void HitByShield()
        {
            _hitOnLevel = true;
        }

        private void EndGame()
        {
            // The game counts as finished here only when it ends on theme 12; ending on any other
            // theme does nothing.
            if (ActiveSong != 12) return;

            ManageAchievements();

            PlayerPrefs.SetInt("ShowUnlocked", 0);

            FinishedGame = true;

            _playerSaveManager.SavePlusUnlocked(true);
            _playerSaveManager.CheckGameOverScores();
            ShowLoading();
        }

        private void EndSong()
        {
            if (_gameManager.GameHasEnded || _gameManager.OnScene == "Tutorial")
                return;

            // Achievements are recorded before ActiveSong changes, so they credit the theme that
            // just finished.
            ManageAchievements();

            // Themes 11 and 12 take the last-song path. It advances without the Default-mode
            // unlock or loading steps and shortens enemy timings instead of applying SetNewTimes.
            if (IsLastSong())
            {
                ActiveSong += 1;
                _playerManager.Skin = ActiveSong + 1;

                NextThemeIsUnlocked = true;
                PlayerPrefs.SetInt("LevelOn", ActiveSong);
                HandleNextOnLast();
            }
            else
            {
                if (_gameManager.GetModePlaying() == "Default")
                {
                    // When the next theme was already unlocked, Default mode stops at the loading
                    // screen and ActiveSong does not advance.
                    if (NextThemeIsUnlocked)
                    {
                        PlayerPrefs.SetInt("ShowUnlocked", 0);
                        _playerSaveManager.CheckFinishedScores();
                        ShowLoading();
                        return;
                    }
                    else
                    {
                        // This runs before the increment, so it can unlock the themes selector
                        // only when the finished theme was index 0.
                        CheckUnlockThemesSelector();
                        ActiveSong += 1;
                        ManageStayingAlive();

                        // Called after the increment, so the flag written is the one for the theme
                        // about to start.
                        UnlockNextTheme();

                        _playerSaveManager.CheckFinishedScores();
                        ShowLoading();
                    }
                }
                else
                {
                    ActiveSong += 1;
                    ManageStayingAlive();
                }

                // Reached from both the Default-mode unlock branch and other modes. For example,
                // finishing theme 5 leaves ActiveSong 6, skin 7, and the timings from case 6.
                _playerManager.Skin = ActiveSong + 1;
                SetNewTimes();
                PlayerPrefs.SetInt("LevelOn", ActiveSong);
                HandleNext();
            }
        }

        private void ManageStayingAlive()
        {
            // The count is reset only in Start, so it grows with each theme advance. The
            // achievement fires at exactly the second advance if it has not already been earned.
            _consecutiveLevelsCount += 1;
            if (_consecutiveLevelsCount == 2 && PlayerPrefs.GetInt("StayingAlive") == 0)
            {
                AchievementsManager.UnlockAchievement("StayAlive");
                PlayerPrefs.SetInt("StayingAlive", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }
        }

        private void ManageAchievements()
        {
            AchievementsManager.SetFinishedThemeAchievement(ActiveSong);
            AchievementsManager.AddThemePlays(ActiveSong);

            ManageHitOnLevel();
        }

        private void ManageHitOnLevel()
        {
            // Smooth is awarded when a level ends with no shield hit. The flag is then cleared so
            // each level is judged on its own.
            if (!_hitOnLevel && PlayerPrefs.GetInt("Smooth") == 0)
            {
                AchievementsManager.UnlockAchievement("Smooth");
                PlayerPrefs.SetInt("Smooth", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }

            _hitOnLevel = false;
        }

        private bool IsLastSong()
        {
            return ActiveSong is 11 or 12;
        }

        private void SetNextLevelOn()
        {
            PlayerPrefs.SetInt("LevelOnDefault", ActiveSong);
        }

        private void UnlockNextTheme()
        {
            // The saved unlock string holds one character per theme. Setting position ActiveSong
            // to '1' turns "1100" into "1110" when ActiveSong is 2. The string must be longer than
            // ActiveSong or the StringBuilder indexer throws.
            var currentUnlockedList = new StringBuilder(_playerSaveManager.GetUnlockedThemes());

            currentUnlockedList[ActiveSong] = '1';

            _playerSaveManager.SaveUnlockedThemes(currentUnlockedList.ToString());

            GameManager.SetNewUnlockedTheme(ActiveSong);
        }

        public bool IsNextThemeUnlocked()
        {
            // Looks up the save manager on each call rather than relying on the reference set in
            // Start.
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();

            return _playerSaveManager.NextThemeIsUnlocked(ActiveSong);
        }

        private void CheckUnlockThemesSelector()
        {
            if (_gameManager.OnScene == "Tutorial")
                return;

            if (ActiveSong != 0 || _playerManager.ShowThemesSelector) return;

            _gameManager.UnlockThemesSelector();
        }

        private void HandleNext()
        {
            Debug.Log("END SONG --- Next Theme is " + ActiveSong);

            SetActives();

            if (_gameManager.OnScene == "SonarScene") _effectsController.ChangeAudioSource(ActiveSong);

            SetNewTheme();
        }

        public void HandleTutorialSpin()
        {
            if (_gameManager.OnScene != "Tutorial") return;

            SetActives();
            SetMasterAudio();

            EventDispatcher.OnSetNewSpin();
        }

        private void SetActives()
        {
            if (!IsFinalThemeTransition) ObjectReference.BeatAudioDetectors.SetActive(true);

            // Needs ActiveSong of at least 1, since it turns off the previous theme's controller
            // at ActiveSong - 1.
            PlaylistManager.PlaylistControllers[ActiveSong - 1]
                .SetActive(false);
            PlaylistManager.PlaylistControllers[ActiveSong]
                .SetActive(true);
        }

        private void SetNewTheme()
        {
            SetMasterAudio();
            SetThemeSettings();
        }

        private void SetMasterAudio()
        {
            // Swaps Koreography on the master Koreographer from the previous theme to the current
            // one, with the same requirement that ActiveSong be at least 1.
            ThemeReferencer.MasterAudioKoreo.UnloadKoreography(ThemeReferencer.KoreographyThemes[ActiveSong - 1]);
            ThemeReferencer.MasterAudioKoreo.LoadKoreography(ThemeReferencer.KoreographyThemes[ActiveSong]);
        }

        private void SetThemeSettings()
        {
            if (_gameManager.OnScene == "Tutorial") return;

            ThemeManager.ThemeInitialLoad();
        }

        private void PlayTransitionNote()
        {
            VfxAnimationsPlayer.ManageStandby(true);
            AudioHelper.LaunchTheme("transition_note");
        }

        private void HandleNextOnLast()
        {
            // Subtracts from whatever timings are current rather than setting them, so each
            // last-song advance shortens them further. Starting from the defaults, one pass gives
            // 1.0, 2.2 and 1.25.
            _gameManager.EnemyWaitMoveTime -= 0.2f;
            _gameManager.EnemyTransitionTime -= 0.6f;
            _gameManager.EnemyBTransitionTime -= 0.6f;

            HandleNext();
        }

        private void SetNewTimes()
        {
            // Indices above 10 leave enemy timings unchanged.
            switch (ActiveSong)
            {
                default:
                    return;
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    SetDefaultTimes();
                    break;
                case 5:
                    SetWaitAndFadeTimes(0.17f, 0.35f);
                    break;
                case 6:
                    SetWaitAndFadeTimes(0.2f, 0.6f);
                    break;
                case 7:
                    SetDefaultTimes();
                    break;
                case 8:
                    SetWaitAndFadeTimes(0.17f, 0.35f);
                    break;
                case 9:
                    SetWaitAndFadeTimes(0.17f, 0.35f);
                    break;
                case 10:
                    SetWaitAndFadeTimes(0.17f, 0.35f);
                    break;
            }
        }

        private void SetWaitAndFadeTimes(float moveTime, float fadeTime)
        {
            // Each timing is its default minus an offset; case 6 (0.2, 0.6) gives 1.0, 2.2 and
            // 1.25.
            _gameManager.EnemyWaitMoveTime = 1.2f - moveTime;
            _gameManager.EnemyTransitionTime = 2.8f - fadeTime;
            _gameManager.EnemyBTransitionTime = 1.85f - fadeTime;
        }

        private void SetDefaultTimes()
        {
            _gameManager.EnemyWaitMoveTime = 1.2f;
            _gameManager.EnemyTransitionTime = 2.8f;
            _gameManager.EnemyBTransitionTime = 1.85f;
        }

        private void ShowLoading()
        {
            ObjectReference.LoadingCanvas.SetActive(true);
            ObjectReference.LoadingServerManager.ShowLoading();
        }

        private void HideLoading()
        {
            // Runs on GameOverFinishedRequestsEvent and closes the loader; the loading canvas that
            // ShowLoading activates is not turned off here.
            ObjectReference.LoadingServerManager.HideLoading();
        }
    }
}
