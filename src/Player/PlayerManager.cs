/*
 * Holds the player's profile fields and drives the in-scene gameplay feedback around them. Awake
 * subscribes seven handlers to static EventDispatcher events, and OnDestroy removes the same
 * seven. SetNewScene runs once from Awake and again on each scene-change event: it resets score
 * and hit flags, finds the scene's managers again, and reloads theme data from the local save. An
 * attack goes from KillScore into either AttackSuccess plus score updates or AttackFailed plus the
 * fail-line tweens, and the visuals come from the ObjectReference. In the "SynchronizeSound" scene
 * the synchronize event first starts the sync clip and then records press times, while MusicPause
 * pauses or resumes music depending on the scene.
 */
using System.Collections;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game;
using Koreographer;
using Plugins.core;
using Radar;
using UnityEngine;

namespace Player
{
    //Saves the player data ingame and restore it between scenes
    public class PlayerManager : MonoBehaviour
    {
        public int Skin = 1;

        //PlayerData
        public string Username;
        public int Score;
        public int Highscore;
        public int Color;
        public string SecurityKey;
        public bool IsGuest;
        public bool FinishedTutorial;
        public bool PlusUnlocked;
        public bool ShowThemesSelector;
        /// <summary>
        /// A new profile sets this to the literal "100000000000" in SetInitThemesUsernameInfo. It
        /// is otherwise read from the themes save file.
        /// </summary>
        public string UnlockedThemes;
        public string ThemesFullInfo;

        /// <summary>
        /// On a new profile each of these twelve fields holds "n:0:false;" with its own number n.
        /// They are passed in order to SaveThemesLocal.
        /// </summary>
        public string Theme1Info;
        public string Theme2Info;
        public string Theme3Info;
        public string Theme4Info;
        public string Theme5Info;
        public string Theme6Info;
        public string Theme7Info;
        public string Theme8Info;
        public string Theme9Info;
        public string Theme10Info;
        public string Theme11Info;
        public string Theme12Info;

        /// <summary>
        /// AttackFailed does nothing while this is false. Awake and SetPlayabilityOn set it to true
        /// and the unplayable event sets it to false; SetNewScene does not touch it.
        /// </summary>
        public bool Playable;
        /// <summary>
        /// SynchPlayerToMusic returns at once while this is false. SetNewScene sets it back to true
        /// on every scene.
        /// </summary>
        public bool Synchronizable;
        public bool Synchronized;
        public bool Immortal;
        public bool UsernameSet;
        public bool IsConnected;
        public bool BeingHit;
        /// <summary>
        /// Stays true for two seconds after the latest shield-hit event, through ShieldHitOn and
        /// ShieldHitOff.
        /// </summary>
        public bool ShieldBeingHit;

        /// <summary>
        /// Seconds counted by Update since the sync clip started. It is zeroed every frame while
        /// synching has not started.
        /// </summary>
        private float _timeOnPress;
        /// <summary>
        /// RegisterPlayersBeatTime records a press only when _timeOnPress is past this threshold,
        /// and then raises the threshold by exactly one second.
        /// </summary>
        private float _nextActionTime;
        private float _startTime;
        /// <summary>
        /// Length of the no-shoot window that ShootDelay waits out, as set by SetDelayType.
        /// </summary>
        private float _shootDelay;
        private float _shootEffectTime = 0.15f; //How long does the color blink on shoot

        private bool _compassMovementStarted;
        private bool _holdingAttack;
        private bool _shootFail;
        private bool _startedSynch;
        /// <summary>
        /// True while a fail effect's tweens are running, so that a second fail first tears the
        /// running one down.
        /// </summary>
        private bool _failed;
        /// <summary>
        /// True from the start of ShowCircleAttack until HideCircleAttack puts the circle back, so
        /// that a new circle attack restarts cleanly.
        /// </summary>
        private bool _showingCircle;
        private Coroutine _shieldHitOff;

        //References
        private RhythmEnemyController _rhythmEnemyController;
        private ObjectReference _objectReference;
        private VfxAnimationsPlayer _vfxManager;
        private ScoreManager _scoreManager;
        private PlayerSaveManager _playerSaveManager;
        private MetronomeDetector _metronomeDetector;
        private SynchronizingController _synchronizingController;
        private GameManager _gameManager;
        private InputManager _inputManager;
        private SongManager _songManager;
        private TutorialManager _tutorialManager;
        private BeatCounter _beatCounter;
        private Sequence _failLineLeftSequence;
        private Sequence _failLineRightSequence;
        private Sequence _fadeLineLeftSequence;
        private Sequence _fadeLineRightSequence;
        private Coroutine _showCircleAttackCoroutine;
        private Coroutine _hideCircleAttackCoroutine;

        #region Basics

        /// <summary>
        /// The handlers go into static events, which hold references to this instance. OnDestroy
        /// has to remove each of them, or a destroyed manager would keep receiving events.
        /// </summary>
        private void Awake()
        {
            //Events
            EventDispatcher.SceneChangeEvent += SetNewScene;
            EventDispatcher.SynchronizeEvent += SynchPlayerToMusic;
            EventDispatcher.ArcBeingDestroyedEvent += ArcDestroyed;
            EventDispatcher.EnemyBReleaseEvent += ReleasedEnemyBHold;
            EventDispatcher.UnplayableEvent += SetPlayabilityOff;
            EventDispatcher.PauseEvent += MusicPause;
            EventDispatcher.ShieldHitEvent += ShieldHitOn;

            // Runs before Color and Playable are set. FindManagers reads _gameManager.OnScene, so
            // a GameManager must already exist in the scene.
            SetNewScene();

            Color = 1;
            Playable = true;
        }

        private void OnDestroy()
        {
            EventDispatcher.SceneChangeEvent -= SetNewScene;
            EventDispatcher.SynchronizeEvent -= SynchPlayerToMusic;
            EventDispatcher.ArcBeingDestroyedEvent -= ArcDestroyed;
            EventDispatcher.EnemyBReleaseEvent -= ReleasedEnemyBHold;
            EventDispatcher.UnplayableEvent -= SetPlayabilityOff;
            EventDispatcher.PauseEvent -= MusicPause;
            EventDispatcher.ShieldHitEvent -= ShieldHitOn;
        }

        /// <summary>
        /// The order matters: FindManagers fills _gameManager and _playerSaveManager.
        /// CacheReferences and SetThemesLocalData both use those fields.
        /// </summary>
        private void SetNewScene()
        {
            Score = 0;
            FindManagers();
            CacheReferences();

            Synchronizable = true;
            _startedSynch = false;
            _shootFail = false;
            _showingCircle = false;
            BeingHit = false;
            ShieldBeingHit = false;

            SetThemesLocalData();
        }

        //Set player data from local file
        private void SetGuestData()
        {
            // With no save file this returns and leaves IsGuest as it was.
            if (!System.IO.File.Exists(System.IO.Path.Combine(PlatformPath.GetPersistentPath(), Saves.SAVEDATA_FILE))) return;
            IsGuest = _playerSaveManager.GetIsGuest();
        }

        private void SetThemesLocalData()
        {
            // Without the themes file the three theme fields keep their previous values, for
            // example the ones set for a new profile.
            if (!System.IO.File.Exists(System.IO.Path.Combine(PlatformPath.GetPersistentPath(), Saves.THEMES_FILE))) return;
            ShowThemesSelector = _playerSaveManager.GetSelectorOn();
            UnlockedThemes = _playerSaveManager.GetUnlockedThemes();
            ThemesFullInfo = _playerSaveManager.GetThemesInfo();
        }

        //Find references
        private void FindManagers()
        {
            _scoreManager = FindObjectOfType<ScoreManager>();
            _inputManager = FindObjectOfType<InputManager>();
            _gameManager = FindObjectOfType<GameManager>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            // Taken from this same GameObject, not searched for in the scene.
            _songManager = GetComponent<SongManager>();

            // Only these two scenes get a metronome detector. AttackSuccess depends on it to place
            // the success effect.
            if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
                _metronomeDetector = Finder.FindMetronomeDetector();

            if (_gameManager.OnScene == "Tutorial") _tutorialManager = FindObjectOfType<TutorialManager>();
        }

        private void CacheReferences()
        {
            _gameManager.SetSceneOn();

            _vfxManager = Finder.FindVfxManager();
            _objectReference = Finder.FindObjectReference();
            // The synchronizing controller and beat counter are cached only in this scene.
            // SynchPlayerToMusic and the pause branch for this scene and the load scene are the
            // only code that uses them; the load scene has no synchronizing controller.
            if (_gameManager.OnScene == "SynchronizeSound")
            {
                _synchronizingController = _objectReference.SynchronizingController;
                _beatCounter = _objectReference.BeatCounter;
            }
        }

        private void ClearTimes()
        {
            _timeOnPress = 0f;
            _nextActionTime = 0f;
        }

        public void CompassIsMoving()
        {
            _compassMovementStarted = true;
        }

        public void CompassStopped()
        {
            _compassMovementStarted = false;
        }

        public void SetPlayabilityOn()
        {
            Playable = true;
        }

        private void SetPlayabilityOff()
        {
            Playable = false;
        }

        public bool IsShieldFull()
        {
            // True when the status reported by Shields equals its current shield count.
            return Shields.GetShieldStatus() == Shields.CurrentShields;
        }

        private void ShieldHitOn()
        {
            ShieldBeingHit = true;
            // A new hit starts its own two seconds: an earlier hit's timer no longer clears the flag.
            if (_shieldHitOff != null) StopCoroutine(_shieldHitOff);
            _shieldHitOff = StartCoroutine(ShieldHitOff());
        }

        /// <summary>
        /// Polls Time.time once per frame. That is scaled game time, so the two seconds stretch if
        /// the time scale is lowered.
        /// </summary>
        private IEnumerator ShieldHitOff()
        {
            var startTime = Time.time;
            while(Time.time < startTime + 2)
                yield return null;

            ShieldBeingHit = false;
        }
        #endregion

        #region Attack and Kills

        /// <summary>
        /// Dead enemies and anything that arrives while _shootFail is set are dropped with no
        /// penalty. If the type differs, for example "A" against an enemy of type "B", the attack
        /// counts as failed. Otherwise the success effect plays and the score type is worked out
        /// before the score is updated.
        /// </summary>
        public void KillScore(string enemyType, Enemies.EnemyBehavior enemy)
        {
            if (_shootFail || enemy.IsDead) return;
            
            if (enemy.EnemyType != enemyType)
            {
                AttackFailed();
                return;
            }

            AttackSuccess(enemy);
            _scoreManager.CalculateScoreType(enemy);
            _scoreManager.UpdateScore();

            return;
        }

        public bool IsRegularAttackPressed()
        {
            return _holdingAttack;
        }

        /// <summary>
        /// If a circle is still showing, both coroutines are stopped, its alpha is snapped to 0 and
        /// it goes back to the origin. The new animation then starts from a clean state.
        /// </summary>
        public void CircleAttackEffect()
        {
            if (_showingCircle)
            {
                StopCoroutine(_showCircleAttackCoroutine);
                StopCoroutine(_hideCircleAttackCoroutine);
                _objectReference.CircleAttackSprite.DOFade(0, 0);
                _objectReference.CircleAttack.transform.localPosition = new Vector3(0, 0);
            }

            _showCircleAttackCoroutine = StartCoroutine(ShowCircleAttack());
        }

        /// <summary>
        /// Timeline from the trigger: wait 0.01 s, fade in over 0.1 s while moving up to local y
        /// 4.6 over 0.25 s. HideCircleAttack then hides it at +0.25 s and puts it back at the
        /// origin at +0.4 s, about 0.41 s in all.
        /// </summary>
        private IEnumerator ShowCircleAttack()
        {
            _showingCircle = true;
            var startTime = Time.time;
            while (Time.time < startTime + .01f)
                yield return null;

            _objectReference.CircleAttackSprite.DOFade(1, .1f);
            _objectReference.CircleAttack.transform.DOLocalMoveY(4.6f, .25f);

            _hideCircleAttackCoroutine = StartCoroutine(HideCircleAttack());
        }

        private IEnumerator HideCircleAttack()
        {
            var startTime = Time.time;
            while (Time.time < startTime + .25f)
                yield return null;

            _objectReference.CircleAttackSprite.DOFade(0, 0);

            // This counts from the same startTime, so the position reset comes 0.15 s after the
            // instant hide.
            while (Time.time < startTime + .4f)
                yield return null;

            _objectReference.CircleAttack.transform.localPosition = new Vector3(0, 0);
            _showingCircle = false;
        }

        /// <summary>
        /// While this flag is set, ColourBackAttackLine leaves the attack line's colour alone,
        /// until the hold is released.
        /// </summary>
        private void ArcDestroyed()
        {
            _holdingAttack = true;
        }

        private void ReleasedEnemyBHold()
        {
            // The flag is cleared before ColourBackAttackLine runs, because that method returns
            // early while a hold is active.
            _holdingAttack = false;

            StopLineColourTweening();
            ColourBackAttackLine();
        }

        public void AttackFailed()
        {
            if (!Playable) return;

            _holdingAttack = false;
            _scoreManager.DisableStar();
            _scoreManager.ShowFailedSpree();
            // A failed attack ends any spree: the perfect-spree count and the added spree score go
            // back to 0.
            _scoreManager.PerfectSpree = _scoreManager.AddedSpreeScore = 0;
            _scoreManager.OnSpree = false;
            EventDispatcher.OnAttackFailed();
            FailEffect();
        }

        private void AttackSuccess(Enemies.EnemyBehavior enemyAttacked)
        {
            ResetFailEffect();

            // Needs _metronomeDetector, which FindManagers sets only in SonarScene and Tutorial.
            var successPoint = _metronomeDetector.GetCollidingAimPoint(enemyAttacked);
            _objectReference.SuccessAttack.transform.position = successPoint;
            _objectReference.SuccessAttackSprite.DOFade(1, .05f);
            _objectReference.SuccessAttackAnimator.enabled = true;
            _objectReference.SuccessAttackAnimator.Play("SuccessAttack");
            StartCoroutine(HideAttackSuccess());
        }

        private IEnumerator HideAttackSuccess()
        {
            var startTime = Time.time;
            // The success sprite stays visible for 0.3 s and then fades out over 0.05 s.
            while(Time.time < startTime + .3)
                yield return null;
            _objectReference.SuccessAttackSprite.DOFade(0, .05f);
            _objectReference.SuccessAttackAnimator.enabled = false;
        }

        private void FailEffect()
        {
            // The fail visuals and the miss sound play only while the compass is moving.
            // AttackFailed still applies its score penalties either way.
            if (!_compassMovementStarted) return;

            if (_rhythmEnemyController == null)
                _rhythmEnemyController = Finder.FindRhythmController();

            // A fail that arrives while the previous effect runs kills its tweens and resets
            // rotation and colour first. Without this the new rotation would add onto a
            // half-turned line.
            if (_failed)
            {
                _failLineLeftSequence.Kill(false);
                _failLineRightSequence.Kill(false);
                StopLineColourTweening();
                ResetFailEffect();
            }

            _failed = true;
            SetAttackLine(Colors.LineAttack.FailShot);
            FailFadings();
            FailLinesRotation();
            AudioHelper.LaunchTheme("Miss_Note");
        }

        private void FailFadings()
        {
            // Both fail lines start at the idle colour and then fade to alpha 0 over 0.5 s.
            _objectReference.FailEffectL.color = Colors.LineAttack.IdleShot;
            _objectReference.FailEffectR.color = Colors.LineAttack.IdleShot;

            _fadeLineRightSequence = DOTween.Sequence();
            _objectReference.FailEffectL.DOFade(0, .5f);
            _fadeLineRightSequence.Append(_objectReference.FailEffectR.DOFade(0, .5f));
            _fadeLineLeftSequence.Append(_objectReference.FailEffectL.DOFade(0, .5f));
        }

        private void FailLinesRotation()
        {
            var leftRotation = Vector3.zero;
            // The rotation is added to the local axes. The left line gets a zero offset, while the
            // right line turns -33 degrees on z over 0.5 s at linear speed.
            var rightRotation = new Vector3(0, 0, -33);

            _failLineLeftSequence = DOTween.Sequence();
            _failLineRightSequence = DOTween.Sequence();

            // When either sequence completes it calls ResetFailEffect, which returns both lines to
            // identity rotation and transparent colour.
            _failLineLeftSequence.Append(_objectReference.FailEffectL.transform.DORotate(leftRotation, .5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)).OnComplete(ResetFailEffect);
            _failLineRightSequence.Append(_objectReference.FailEffectR.transform.DORotate(rightRotation, .5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)).OnComplete(ResetFailEffect);
        }

        private void ResetFailEffect()
        {
            // Kill(false) stops the tweens without completing them, so their OnComplete callbacks
            // do not run and ResetFailEffect does not call itself again.
            _failLineLeftSequence.Kill(false);
            _failLineRightSequence.Kill(false);
            _fadeLineRightSequence.Kill(false);
            _fadeLineLeftSequence.Kill(false);

            _objectReference.FailEffectL.transform.localRotation = Quaternion.identity;
            _objectReference.FailEffectR.transform.localRotation = Quaternion.identity;

            _objectReference.FailEffectL.color = Colors.Transparent;
            _objectReference.FailEffectR.color = Colors.Transparent;

            _failed = false;
        }

        private void StopLineColourTweening()
        {
            // Does nothing once the game has ended or outside SonarScene and Tutorial.
            if (!_gameManager.GameHasEnded)
            {
                if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
                {
                    DOTween.Kill(_objectReference.LineAttack, false);
                    ResetIdleLine();
                }
            }
        }

        //Tween the line to a color, then reset it to idle
        private void SetAttackLine(Color initColor)
        {
            // The line moves to the given colour over _shootEffectTime (0.15 s). When that
            // finishes, ResetIdleLine snaps it back.
            _objectReference.LineAttack.DOColor(initColor, _shootEffectTime).OnComplete(ResetIdleLine);
        }

        private void ResetIdleLine()
        {
            if (_gameManager.OnScene == "SonarScene")
            {
                // The idle colour is an HTML colour string looked up by ConeSkinBase plus the
                // current skin index. Any running tween is killed first so that it cannot
                // overwrite the colour.
                ColorUtility.TryParseHtmlString(Colors.ConeSkins.GetSkinValue(Colors.ConeSkins.ConeSkinBase + _vfxManager.GetCurrentSkinIndex()), out var idleLineColor);
                _objectReference.LineAttack.DOKill(false);
                _objectReference.LineAttack.color = idleLineColor;
            }
            else
            {
                // The tutorial manager is only found in the Tutorial scene, so this branch relies
                // on being in that scene.
                _objectReference.LineAttack.color = _tutorialManager.GetCompassColor();
            }
        }

        private void ColourBackAttackLine()
        {
            // && binds tighter than ||. The method returns if a hold is active, or if the scene is
            // neither SonarScene nor Tutorial.
            if (_holdingAttack || _gameManager.OnScene != "SonarScene" && _gameManager.OnScene != "Tutorial") return;

            if (_gameManager.OnScene == "SonarScene")
            {
                var skin = Colors.ConeSkins.GetSkinValue(Colors.ConeSkins.ConeSkinBase + _vfxManager.GetCurrentSkinIndex());

                ColorUtility.TryParseHtmlString(skin, out var idleLineColor);
                _objectReference.LineAttack.DOKill();
                _objectReference.LineAttack.color = idleLineColor;

                ColorUtility.TryParseHtmlString(skin, out idleLineColor);
                _objectReference.LineAttack.color = idleLineColor;
            }
            else
            {
                _objectReference.LineAttack.color = _tutorialManager.GetCompassColor();
            }

        }

        //Setting in failed shoot and shoot when maxed out from the powers 
        private void SetDelayType(float delay)
        {
            // While a failed-shot delay is pending, new delays are ignored. A delay of zero or
            // less is stored but starts no wait.
            if (_shootFail) return;

            _shootDelay = delay;
            if (_shootDelay <= 0) return;

            StartCoroutine(ShootDelay());
        }

        //Wait certain delay after shooting to be activated again
        private IEnumerator ShootDelay()
        {
            // With a delay of 0.5, shooting is blocked for 0.5 s. After that the fail flags on the
            // detector and here are cleared together.
            _inputManager.CanShoot = false;
            var startTime = Time.time;
            while (Time.time < startTime + _shootDelay) yield return null;
            _inputManager.CanShoot = true;
            _objectReference.MetronomeDetector.ShootFailed = false;
            _shootFail = false;
        }

        public void SaveSynchState()
        {
            Debug.Log("SAVING");
            // Sets the field and also writes the setting through
            // PlayerSaveManager.SaveSynchSetting(1).
            Synchronized = true;
            PlayerSaveManager.SaveSynchSetting(1);
        }
        #endregion

        #region Synchronize
        //Synchronize music to player

        private void Update()
        {
            // The press clock only runs once StartSynchClip has set _startedSynch. Before that,
            // both times are zeroed every frame.
            if (_startedSynch) _timeOnPress += Time.deltaTime;
            else ClearTimes();
        }

        private void SynchPlayerToMusic()
        {
            if (!Synchronizable || _gameManager.OnScene != "SynchronizeSound") return;

            // The first synchronize event starts beat sync and the delayed clip. Later events,
            // once the controller is ready, record a press and draw its beat marker.
            if (!_synchronizingController.ReadyToSynch)
            {
                //Initialization
                _synchronizingController.StartBeatSynch();
                StartCoroutine(StartSynchClip());
            }
            else
            {
                // Presses are ignored while CanBeat is false, for example during a pause and for
                // 1.5 s after resuming.
                if (!_synchronizingController.CanBeat) return;
                RegisterPlayersBeatTime();
                _synchronizingController.CreateBeatRepresentations();
            }
        }

        //Wait certain delay to play clip for synchronize song
        private IEnumerator StartSynchClip()
        {
            //To prevent double playing music
            if (_objectReference.AudioReference.MusicPlayer.IsPlaying) yield break;
            _startTime = Time.time;
            while (Time.time < _startTime + _objectReference.AudioReference.SongDelay) yield return null;

            // Setting this starts the _timeOnPress clock in Update at the same moment the beat
            // counter starts and the sync clip loads.
            _startedSynch = true;
            _beatCounter.StartCounting();
            _objectReference.AudioReference.MusicPlayer.LoadSong(_objectReference.AudioReference.SynchClip);
        }

        //Register beats times of the player to save
        private void RegisterPlayersBeatTime()
        {
            // Example: with the threshold at 0, a press at 0.4 s is recorded and the threshold
            // becomes 1. A press at 0.8 s is ignored. A press at 3.5 s is recorded and raises the
            // threshold only to 2, so a press at 3.6 s is recorded as well.
            if (_timeOnPress <= _nextActionTime) return;

            _nextActionTime += 1;
            _synchronizingController.RegisterContinuedBeat(_timeOnPress);
        }
        #endregion

        #region Music

        /// <summary>
        /// The branches read _gameManager.OnPause rather than the paused argument.
        /// </summary>
        private void MusicPause(bool paused)
        {
            // Outside the sync and load scenes, only the pause ambience is handled and the music
            // player is not touched.
            if (_gameManager.OnScene != "SynchronizeSound" && _gameManager.OnScene != "LoadScreen")
            {
                PlayPauseAmbiance(_gameManager.OnPause);
            }
            else if (_gameManager.OnPause)
            {
                _songManager.SongPlaying = false;
                _objectReference.AudioReference.MusicPlayer.Pause();
                // The load scene has no synchronizing controller, hence the null check.
                if (_synchronizingController != null) _synchronizingController.CanBeat = false;
                PlayPauseAmbiance(true);
            }
            else
            {
                if (_objectReference == null || _objectReference.AudioReference == null ||
                    _objectReference.AudioReference.MusicPlayer == null) return;
                _songManager.SongPlaying = true;
                _objectReference.AudioReference.MusicPlayer.Play();
                // CanBeat comes back only after ReBeat's 1.5 s, so taps right after resuming are
                // not recorded.
                StartCoroutine(ReBeat());
            }
        }

        private void PlayPauseAmbiance(bool playSound)
        {
            // Returns when not paused, after the game has ended, or if the ambience is already
            // playing, so the ambience is not restarted over itself.
            if (!playSound || _gameManager.GameHasEnded || AudioHelper.CheckAudioIsPlaying("Pause_Ambiance")) return;
            AudioHelper.StopAudio("Pause_Ambiance");
            AudioHelper.LaunchTheme("Pause_Ambiance", true);
        }

        /* TO RESTORE ACTION TIMES FROM UNPAUSE */
        private IEnumerator ReBeat()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 1.5f) yield return null;
            if (_synchronizingController != null) _synchronizingController.CanBeat = true;
        }
        #endregion

        #region SetPlayerData

        /// <summary>
        /// Resets the profile fields and the save, then the theme data and the achievements. The
        /// theme data is saved locally through SetInitThemesUsernameInfo.
        /// </summary>
        public void SetNewGuest()
        {
            Username = "Guest";
            IsGuest = true;
            FinishedTutorial = false;
            PlusUnlocked = false;
            _playerSaveManager.SetNewGuest();
            SetInitThemesUsernameInfo();
            AchievementsManager.AllDataZero();
        }

        public void SetNewUsername(string inputName)
        {
            Username = inputName;
            SetInitThemesUsernameInfo();
            _playerSaveManager.SetNewUser();
            AchievementsManager.AllDataZero();
        }

        /// <summary>
        /// Both level preferences go to 0 and the selector is hidden. Then the twelve theme strings
        /// are rebuilt before everything is saved.
        /// </summary>
        private void SetInitThemesUsernameInfo()
        {
            PlayerPrefs.SetInt("LevelOn", 0);
            PlayerPrefs.SetInt("LevelOnDefault", 0);
            ShowThemesSelector = false;
            UnlockedThemes = "100000000000";
            SetEachThemeInfo();

            // The arguments are the theme strings in order 1 to 12, followed by two zeros.
            _playerSaveManager.SaveThemesLocal(ShowThemesSelector, UnlockedThemes,
                Theme1Info, Theme2Info, Theme3Info, Theme4Info, Theme5Info, Theme6Info,
                Theme7Info, Theme8Info, Theme9Info, Theme10Info, Theme11Info, Theme12Info, 0, 0);
        }
        
        private void SetEachThemeInfo()
        {
            Theme1Info = "1:0:false;";
            Theme2Info = "2:0:false;";
            Theme3Info = "3:0:false;";
            Theme4Info = "4:0:false;";
            Theme5Info = "5:0:false;";
            Theme6Info = "6:0:false;";
            Theme7Info = "7:0:false;";
            Theme8Info = "8:0:false;";
            Theme9Info = "9:0:false;";
            Theme10Info = "10:0:false;";
            Theme11Info = "11:0:false;";
            Theme12Info = "12:0:false;";
        }

        public void SetUsernameFromLocal(string localUsername)
        {
            Username = localUsername;
        }

        public void SetHighscoreFromLocal(int localHighscore)
        {
            Highscore = localHighscore;
        }

        public void SetSelectedColor(int selectedColor)
        {
            Color = selectedColor;
        }

        public void SetSecurityKey(string securityKey)
        {
            SecurityKey = securityKey;
        }

        public void SetIsGuestFromLocal(bool isGuest)
        {
            IsGuest = isGuest;
        }

        public void SetFinishedTutorial(bool finishedTutorial)
        {
            FinishedTutorial = finishedTutorial;
        }

        public void SetPlusUnlocked(bool plusUnlocked)
        {
            PlusUnlocked = plusUnlocked;
        }

        /// <summary>
        /// Unlike the other setters here, this one also saves the value through PlayerSaveManager.
        /// </summary>
        public void SetShowSelectorOn(bool showSelector)
        {
            ShowThemesSelector = showSelector;
            _playerSaveManager.SaveSelectorOn(showSelector);
        }

        #endregion
    }
}
