/*
 * Runs a four-stage rhythm tutorial in which CurrentSpin (1 to 4) picks the colours, sprites, help
 * texts and goal of each stage. Start finds the scene's managers, styles stage 1 and subscribes
 * handlers to static EventDispatcher events, and OnDestroy removes each of them. Update polls two
 * counters and moves to the next stage, or finishes the tutorial. Each incoming tutorial beat
 * starts a 3-2-1 countdown built from DOTween sequences, which then shows the control prompt. The
 * first beat of each kind opens a pause step through OnPauseStepTutorial, which a press, a
 * release, a timer or the movement arrow closes again. Stage changes hide everything at once and
 * restyle it from coroutines that wait on Time.time.
 */
using System;
using System.Collections;
using System.Linq;
using Code.Scripts.Game.UI;
using core;
using DG.Tweening;
using Enemies;
using Koreographer;
using Menus;
using Player;
using Radar;
using TMPro;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// Scene component wired in the inspector. Nearly every method switches on CurrentSpin, and the
    /// sprite and colour getters fall back to blue values for any stage number outside 1 to 4.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        /// <summary>
        /// Countdown digit sprites for each stage colour. GetSpriteToUse picks one from CurrentSpin
        /// and _countdownPhase.
        /// </summary>
        public Sprite Blue_1;

        public Sprite Blue_2;

        public Sprite Blue_3;

        public Sprite Green_1;

        public Sprite Green_2;

        public Sprite Green_3;

        public Sprite Pink_1;

        public Sprite Pink_2;

        public Sprite Pink_3;

        public Sprite Yellow_1;

        public Sprite Yellow_2;

        public Sprite Yellow_3;
        
        /// <summary>
        /// Counts the countdown down from 3. NewTutorialBeat sets it back to 3, and FinishedScale
        /// decrements it, showing the prompt once it reaches 0.
        /// </summary>
        private int _countdownPhase = 3;
        
        /// <summary>
        /// Its "Compass_Flow" clip is replayed each time ShowNewRadar brings the radar back.
        /// </summary>
        public tk2dSpriteAnimator ConeAnimator;
        /// <summary>
        /// Loads the next scene three seconds after FinishTutorial.
        /// </summary>
        public LoadScene LoadScene;

        public tk2dSprite CompassSprite;
        public tk2dSprite RadarSprite;
        public tk2dSprite MetronomeSprite;
        public tk2dSprite AttackSprite;
        /// <summary>
        /// SetRadarsColor looks up the stage radar in this collection by sprite name, such as
        /// "radar_blue".
        /// </summary>
        public tk2dSpriteCollectionData RadarElementsCollection;

        /// <summary>
        /// ShowArrow places and turns this object at the leading enemy. The renderer and animator
        /// below fade and animate it.
        /// </summary>
        public GameObject ArrowGo;
        public SpriteRenderer ArrowSpriteRenderer;
        /// <summary>
        /// The three shield rings fade in and out together with the radar in FadeObjects.
        /// </summary>
        public SpriteRenderer ShieldOuter;
        public SpriteRenderer ShieldMid;
        public SpriteRenderer ShieldIn;
        public Animator ArrowAnimator;
        /// <summary>
        /// The per-stage arrow sprite, chosen in SetRadarsColor.
        /// </summary>
        public Sprite ArrowBlue;
        public Sprite ArrowGreen;
        public Sprite ArrowYellow;
        public Sprite ArrowPink;

        /// <summary>
        /// The backdrop behind the key prompt. It is only faded in when the input is not a touch
        /// interface.
        /// </summary>
        public Image ControlBackground;

        /// <summary>
        /// Current stage, from 1 to 4. Start sets it to 1 and NextSpin adds one. It is read by the
        /// styling coroutines some seconds after that change.
        /// </summary>
        public int CurrentSpin;

        /// <summary>
        /// Localized prompt that ShowControlInstructions shows when a countdown ends.
        /// HideHudElements resets it to the single-press text, and TailInfo sets it to the release
        /// text.
        /// </summary>
        private string _currentControlText = "";
        private TutorialReference _tutorialReference;
        /// <summary>
        /// The material made by the last SetTextGlow call. It is handed back to CopyFontMaterial on
        /// the next call.
        /// </summary>
        private Material _instructionGlowMaterial;
        private ScoreManager _scoreManager;
        private PlayerManager _playerManager;
        private CompassMovement _compassMovement;
        private GameManager _gameManager;
        private EnemyGeneration _enemyGeneration;
        private Music.NextTheme _nextTheme;
        private Music.ThemeManager _themeManager;
        private PlayerSaveManager _playerSaveManager;
        private MetronomeDetector _metronomeDetector;
        private InputManager _inputManager;
        private RhythmEnemyController _rhythmEnemyController;
        /// <summary>
        /// Picks between the single-key prompt and the two-key prompt in ShowControlInstructions.
        /// GetControlTextToUse sets it, and HideTexts clears it once a head is hit.
        /// </summary>
        private bool _doubleControl;
        /// <summary>
        /// The last beat NewTutorialBeat received. SetBeatAudio reads it, and it only runs later in
        /// the countdown that the same call started.
        /// </summary>
        private EnemyBehavior _enemyToAttack;
        /// <summary>
        /// These fields work as 0/1 flags: 1 means the first beat of that kind has already opened a
        /// pause step. IsNewType sets them, and ResetPauseSettings clears the current stage's flags
        /// when a stage is repeated.
        /// </summary>
        private int _singleBlueEnemyCount;
        private int _singlePinkEnemyCount;
        private int _singleHeadEnemyCount;
        private int _singleTailEnemyCount;
        private int _doubleBlueEnemyCount;
        private int _doublePinkEnemyCount;
        private int _bluePinkEnemyCount;
        private int _pinkBlueEnemyCount;
        private int _headBlueFrontEnemyCount;
        private int _headBlueBackEnemyCount;
        private int _bodyBlueBackEnemyCount;
        private int _bodyBlueFrontEnemyCount;
        /// <summary>
        /// Kills shown as crossed beat circles, from 0 to 5. In stages 3 and 4, Update moves on at
        /// 5, and KilledBeat and KilledBeatD stop counting there.
        /// </summary>
        private int _enemyKilledCount;
        /// <summary>
        /// True while a pause step opened by NewTypeOfBeat is still waiting to be resumed.
        /// </summary>
        private bool _wasOnPause;
        /// <summary>
        /// Set when a press or a dual release ended the pause. ResumeOnTail needs it before it can
        /// finish a waiting tail.
        /// </summary>
        private bool _wasOnPressResume;
        /// <summary>
        /// Makes the movement arrow show only once. IsNewType clears it on the first double pink
        /// beat so the arrow can show again.
        /// </summary>
        private bool _showedMovement;
        /// <summary>
        /// Set by the first "bodyA" body. While it is true, NewTypeOfBeat pauses only once at least
        /// two beats are colliding, and only EventOnDualRelease clears it.
        /// </summary>
        private bool _specialBlueBehind;
        /// <summary>
        /// Set by FinishTutorial. Countdown callbacks that are still running check it and hide the
        /// HUD instead of going on.
        /// </summary>
        private bool _finishedTutorial;
        /// <summary>
        /// The most recent countdown pass. Stage resets and repeats kill it so that no digit keeps
        /// animating over the new radar.
        /// </summary>
        private Sequence _countdownSequence;
        /// <summary>
        /// Their fonts are refreshed in UpdateFonts.
        /// </summary>
        public Localize InstructionDefault;
        public Localize InstructionSpecial;
        public Localize InstructionSpecial2;
        public Localize InstructionHelp;
        /// <summary>
        /// Icon component on the single-key text. HideTexts sets its InputActionId to 11 and
        /// HideControls sets it back to 0, each time refreshing it from the last input.
        /// </summary>
        private LoadDeviceIcon _deviceIcon;
        private bool _touchInterface;

        /// <summary>
        /// Every later call relies on these lookups, and _tutorialReference is needed before
        /// _deviceIcon can be read. UpdateFonts gives the texts their own materials before
        /// SetRadarsColor sets the glow colour on them.
        /// </summary>
        private void Start()
        {
            _tutorialReference = FindObjectOfType<TutorialReference>();
            _scoreManager = FindObjectOfType<ScoreManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _compassMovement = FindObjectOfType<CompassMovement>();
            _nextTheme = FindObjectOfType<Music.NextTheme>();
            _themeManager = FindObjectOfType<Music.ThemeManager>();
            _enemyGeneration = FindObjectOfType<EnemyGeneration>();
            _gameManager = FindObjectOfType<GameManager>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            _metronomeDetector = FindObjectOfType<MetronomeDetector>();
            _inputManager = FindObjectOfType<InputManager>();
            _rhythmEnemyController = FindObjectOfType<RhythmEnemyController>(); 
            
            // Clears any pause state carried over from the scene that was loaded before.
            core.utilities.Finder.FindPauseController().ResetPauseOnSceneChange();
            
            _deviceIcon = _tutorialReference.SingleControlText.GetComponent<LoadDeviceIcon>();
        
            core.utilities.AudioHelper.LaunchTheme("Tutorial_Ambiance");
            
            UpdateFonts();
            
            // Read once here. Every touch and keyboard branch in this class uses this cached
            // value.
            _touchInterface = core.PlatformUtils.IsTouchInterface;
            _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            
            if(_touchInterface)
            { 
               // A touch interface has no key to show, so the single-key help fades out almost at
               // once.
               _tutorialReference.SingleControlTextHelp.DOFade(0f, 0.01f);
            }

            // SetRadarsColor, StartRadar and the getters all switch on CurrentSpin, so it must be
            // 1 before they run.
            CurrentSpin = 1;

            SetRadarsColor();
            StartRadar();

            // Update compares DestroyedTutorialEnemies with 3 in stages 1 and 2, so kills from
            // before this scene must not count.
            _scoreManager.DestroyedTutorialEnemies = 0;
            _scoreManager.DestroyedDualTutorialEnemies = 0;
            
            // Attack stays off until a pause step in NewTypeOfBeat, or FinishTutorial, turns it
            // on.
            InputHandler.AttackEnabled = false;
            _wasOnPause = false;
            _wasOnPressResume = false;
            _showedMovement = false;
            _specialBlueBehind = false;
            _finishedTutorial = false;
            _enemyKilledCount = 0;
            
            // These events are static. Each += here has a matching -= in OnDestroy, so no handler
            // of a destroyed instance is left behind. Game over and a shield hit both only hide
            // the HUD.
            EventDispatcher.TutorialBeatEvent += NewTutorialBeat;
            EventDispatcher.ExitBeatTutorialEvent += HideTexts;
            EventDispatcher.EnterBeatTutorialEvent += EnterBeat;
            EventDispatcher.ShowArrowBeatEvent += ShowArrow;
            EventDispatcher.ResetSpinEvent += RepeatCurrentSpin;
            EventDispatcher.GameOverEvent += HideHudElements;
            EventDispatcher.ShieldHitEvent += HideHudElements;
            EventDispatcher.MissedEnemyEvent += ShowMissTag;
            EventDispatcher.AttackEnemyBasicEvent += ResumePause;
            EventDispatcher.AttackDoubleEnemiesEvent += EventOnDual;
            EventDispatcher.BeatReleaseEvent += EventOnDualRelease;
            EventDispatcher.EnemyBReleaseEvent += ResumeOnTail;
            EventDispatcher.BeatKilledEvent += KilledBeat;
            EventDispatcher.BeatKilledDEvent += KilledBeatD;
            EventDispatcher.BeatMovedEvent += BeatMoved;
        }

        private void OnDestroy()
        {
            EventDispatcher.TutorialBeatEvent -= NewTutorialBeat;
            EventDispatcher.ExitBeatTutorialEvent -= HideTexts;
            EventDispatcher.EnterBeatTutorialEvent -= EnterBeat;
            EventDispatcher.ShowArrowBeatEvent -= ShowArrow;
            EventDispatcher.ResetSpinEvent -= RepeatCurrentSpin;
            EventDispatcher.GameOverEvent -= HideHudElements;
            EventDispatcher.ShieldHitEvent -= HideHudElements;
            EventDispatcher.MissedEnemyEvent -= ShowMissTag;
            EventDispatcher.AttackEnemyBasicEvent -= ResumePause;
            EventDispatcher.AttackDoubleEnemiesEvent -= EventOnDual;
            EventDispatcher.BeatReleaseEvent -= EventOnDualRelease;
            EventDispatcher.EnemyBReleaseEvent -= ResumeOnTail;
            EventDispatcher.BeatKilledEvent -= KilledBeat;
            EventDispatcher.BeatKilledDEvent -= KilledBeatD;
            EventDispatcher.BeatMovedEvent -= BeatMoved;

            // However the tutorial is left (its end, the pause menu, the idle video), attack is
            // on again for the next scene.
            InputHandler.AttackEnabled = true;
        }

        /// <summary>
        /// Checked every frame. In stage 1, a third destroyed enemy calls NextSpin, which makes
        /// CurrentSpin 2 and zeroes the score counters, so the next frame does not move on again.
        /// </summary>
        private void Update()
        {
            // Stages 1 and 2 count progress in the ScoreManager. ResumeOnTail also adds to that
            // counter.
            if (CurrentSpin == 1 || CurrentSpin == 2)
            {
                if (_scoreManager.DestroyedTutorialEnemies >= 3) NextSpin();
            }
            if (CurrentSpin == 3 || CurrentSpin == 4)
            {
                if (_enemyKilledCount >= 5)
                {
                    // Zeroed before acting so that the next frame does not trigger the stage
                    // change or the finish a second time.
                    _enemyKilledCount = 0;
                    if (CurrentSpin == 3)
                    {
                        NextSpin();
                    }
                    else
                    {
                        FinishTutorial();
                    }
                }
            }
        }

        /// <summary>
        /// Restyles the radar, arrow, text glow, compass, help box and movement arrow for the
        /// current stage. For any other stage number only AttackSprite changes, and it takes the
        /// blue fallback from GetCompassColor.
        /// </summary>
        private void SetRadarsColor()
        {
            switch (CurrentSpin)
            {
                case 1:
                    RadarSprite.SetSprite(RadarElementsCollection, "radar_blue");
                    ArrowSpriteRenderer.sprite = ArrowBlue;
                    ResetTextGlow();
                    CompassSprite.color = core.configs.Cones.TutorialCones.BlueRadar;
                    _tutorialReference.BoxBackground.sprite = _tutorialReference.BoxBlue;
                    _tutorialReference.MovementArrow.sprite = _tutorialReference.MovArrowBlue;
                    break;
                case 2:
                    RadarSprite.SetSprite(RadarElementsCollection, "radar_green");
                    ArrowSpriteRenderer.sprite = ArrowGreen;
                    ResetTextGlow();
                    CompassSprite.color = core.configs.Cones.TutorialCones.GreenRadar;
                    _tutorialReference.BoxBackground.sprite = _tutorialReference.BoxGreen;
                    _tutorialReference.MovementArrow.sprite = _tutorialReference.MovArrowGreen;
                    break;
                case 3:
                    RadarSprite.SetSprite(RadarElementsCollection, "radar_pink");
                    ArrowSpriteRenderer.sprite = ArrowPink;
                    ResetTextGlow();
                    CompassSprite.color = core.configs.Cones.TutorialCones.PinkRadar;
                    _tutorialReference.BoxBackground.sprite = _tutorialReference.BoxPink;
                    _tutorialReference.MovementArrow.sprite = _tutorialReference.MovArrowPink;
                    break;
                case 4:
                    RadarSprite.SetSprite(RadarElementsCollection, "radar_yellow");
                    ArrowSpriteRenderer.sprite = ArrowYellow;
                    ResetTextGlow();
                    CompassSprite.color = core.configs.Cones.TutorialCones.YellowRadar;
                    _tutorialReference.BoxBackground.sprite = _tutorialReference.BoxYellow;
                    _tutorialReference.MovementArrow.sprite = _tutorialReference.MovArrowYellow;
                    break;
            }

            // Done outside the switch, so the attack cone always gets a colour, even for an
            // unknown stage.
            AttackSprite.color = GetCompassColor();
        }

        /// <summary>
        /// Public colour lookup for the stage, with blue for any value outside 1 to 4.
        /// </summary>
        public Color32 GetCompassColor()
        {
            switch (CurrentSpin)
            {
                case 1:
                    return core.configs.Cones.TutorialCones.BlueRadar;
                case 2:
                    return core.configs.Cones.TutorialCones.GreenRadar;
                case 3:
                    return core.configs.Cones.TutorialCones.PinkRadar;
                case 4:
                    return core.configs.Cones.TutorialCones.YellowRadar;
            }

            return core.configs.Cones.TutorialCones.BlueRadar;
        }
        
        /// <summary>
        /// Puts back the stage's glow colour, for example after the red miss glow. For a stage
        /// outside 1 to 4 the glow is left as it was.
        /// </summary>
        private void ResetTextGlow()
        {
            switch (CurrentSpin)
            {
                case 1:
                    SetTextGlow(new Color32(17, 99, 195, 255));
                    break;
                case 2:
                    SetTextGlow(new Color32(24, 144, 80, 255));
                    break;
                case 3:
                    SetTextGlow(new Color32(143, 31, 130, 255));
                    break;
                case 4:
                    SetTextGlow(new Color32(126, 118, 10, 255));
                    break;
            }
        }

        /// <summary>
        /// Stages 1 and 2 show three beat circles and MisionTitle3, matching their goal of 3
        /// destroyed enemies. Stages 3 and 4 show five circles and MisionTitle5, matching the goal
        /// of 5 kills.
        /// </summary>
        private void StartRadar()
        {
            RadarSprite.DOFade(1f, 1.5f);

            if (CurrentSpin == 1 || CurrentSpin == 2)
            {
                // Slides the stage title in to x = -900. ResetCurrentSpin and RepeatCurrentSpin
                // slide it out to -2000.
                _tutorialReference.MisionTitle3.transform.DOLocalMoveX(-900, 1.5f);
                
                ShowBeatCircles(true);
                ShowHelpInfo(true);
            }
            else
            {
                _tutorialReference.MisionTitle5.transform.DOLocalMoveX(-900, 1.5f);
                
                ShowBeatCircles(false);
                ShowHelpInfo(false);
            }
        }

        /// <summary>
        /// Gives the circles the stage's beat sprite. With lesser set, only the first three fade
        /// in. Stages 1 and 2 leave Beat4 and Beat5 as HideHelpObjects left them.
        /// </summary>
        private void ShowBeatCircles(bool lesser)
        {
            switch (CurrentSpin)
            {
                case 1:
                    _tutorialReference.Beat1.sprite = _tutorialReference.BeatA;
                    _tutorialReference.Beat2.sprite = _tutorialReference.BeatA;
                    _tutorialReference.Beat3.sprite = _tutorialReference.BeatA;
                    break;
                case 2:
                    _tutorialReference.Beat1.sprite = _tutorialReference.BeatB;
                    _tutorialReference.Beat2.sprite = _tutorialReference.BeatB;
                    _tutorialReference.Beat3.sprite = _tutorialReference.BeatB;
                    break;
                case 3:
                    _tutorialReference.Beat1.sprite = _tutorialReference.BeatD;
                    _tutorialReference.Beat2.sprite = _tutorialReference.BeatD;
                    _tutorialReference.Beat3.sprite = _tutorialReference.BeatD;
                    _tutorialReference.Beat3.sprite = _tutorialReference.BeatD;
                    _tutorialReference.Beat4.sprite = _tutorialReference.BeatD;
                    _tutorialReference.Beat5.sprite = _tutorialReference.BeatD;
                    break;
                case 4:
                    _tutorialReference.Beat1.sprite = _tutorialReference.BeatY;
                    _tutorialReference.Beat2.sprite = _tutorialReference.BeatY;
                    _tutorialReference.Beat3.sprite = _tutorialReference.BeatY;
                    _tutorialReference.Beat4.sprite = _tutorialReference.BeatY;
                    _tutorialReference.Beat5.sprite = _tutorialReference.BeatY;
                    break;
            }

            // SetDataKilledBeat later turns these circles into crosses, one per kill.
            _tutorialReference.Beat1.DOFade(1f, 0.5f);
            _tutorialReference.Beat2.DOFade(1f, 0.5f);
            _tutorialReference.Beat3.DOFade(1f, 0.5f);
            
            if (lesser) return;
            _tutorialReference.Beat4.DOFade(1f, 0.5f);
            _tutorialReference.Beat5.DOFade(1f, 0.5f);
        }

        /// <summary>
        /// Shows the help box and help text. With lesser set it shows the single-key help;
        /// otherwise it shows the two-key help made of the two key texts and the plus sign.
        /// </summary>
        private void ShowHelpInfo(bool lesser)
        {
            _tutorialReference.BoxBackground.DOFade(1f, 0.5f);
            _tutorialReference.InstructionTextHelp.DOFade(1f, 0.5f);
            
            if (lesser)
            {
                if (!_touchInterface)
                {
                    _tutorialReference.SingleControlTextHelp.DOFade(1f, 0.5f);
                }

                // Stage 1 asks for a press, and stage 2 asks for a hold.
                if (CurrentSpin == 1)
                {
                    _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
                }
                if (CurrentSpin == 2)
                {
                    
                    _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["touchandhold"] : core.LocalizationManager.DictionaryLanguages["hold"];
                }
            }
            else
            {
                // On a keyboard, stages 3 and 4 reuse the stage 1 key text. The two-key help below
                // shows that both keys are needed.
                _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["doubletap"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
                
                if (!_touchInterface)
                {
                    _tutorialReference.DoubleControlText1Help.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSignHelp.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2Help.DOFade(1f, 0.5f);
                }
            }
        }

        /// <summary>
        /// Copies the shared font material before changing the glow, so other texts using the same
        /// material keep their colour. Each call creates a new material instance and destroys the
        /// one the call before made.
        /// </summary>
        private void SetTextGlow(Color color)
        {
            _instructionGlowMaterial =
                core.utilities.TextUtils.CopyFontMaterial(_tutorialReference.InstructionText, _instructionGlowMaterial);
            // Sets the glow on the material the line above assigned. Other texts keep their own
            // glow.
            _tutorialReference.InstructionText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, color);
            // The glow changes how much padding the text mesh needs, so the padding is recomputed
            // here.
            _tutorialReference.InstructionText.UpdateMeshPadding();
        }

        /// <summary>
        /// Turns the instruction text red with "miss!" for 1.5 seconds. HideMissTag then fades it
        /// out and restores the stage glow.
        /// </summary>
        private void ShowMissTag()
        {
            SetTextGlow(new Color32(195, 17, 17, 255));

            _tutorialReference.InstructionText.DOFade(1f, 0.01f);
            _tutorialReference.InstructionText.text = core.LocalizationManager.DictionaryLanguages["miss"] + "!";
           
            StartCoroutine(HideMissTag());
        }

        /// <summary>
        /// Waits on Time.time, which follows Time.timeScale. Like the other waits in this class, it
        /// stretches or stops with it.
        /// </summary>
        private IEnumerator HideMissTag()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 1.5f)
            {
                yield return null;
            }
            _tutorialReference.InstructionText.DOFade(0f, 0.01f);
            ResetTextGlow();
        }

        /// <summary>
        /// ResetCurrentSpin runs before the increment, so it slides out the title of the stage
        /// being left. Its ShowNewRadar runs 2.5 seconds later, after the increment. For example,
        /// leaving stage 2 slides MisionTitle3 out, and the radar comes back pink with
        /// MisionTitle5.
        /// </summary>
        private void NextSpin()
        {
            InputHandler.AttackEnabled = false;
            // Cleared before the theme manager is started again at the end of ShowNewRadar.
            _rhythmEnemyController.ThemeInitialized = false;
            _enemyKilledCount = 0;
            // Every beat still on screen goes back to the pool, so none is carried into the next
            // stage.
            _enemyGeneration.AssignAllBeatsToPool();
            ResetCurrentSpin();
            HideHudElements();

            _scoreManager.DestroyedTutorialEnemies = 0;
            _scoreManager.DestroyedDualTutorialEnemies = 0;
            _metronomeDetector.StopAllSparkles();
            
            CurrentSpin++;
        }

        /// <summary>
        /// Fires OnNextLap, hides the radar, countdown and help, shrinks the compass to zero width
        /// and resets it. It then schedules ShowNewRadar without the repeat flag, so the next song
        /// is used.
        /// </summary>
        private void ResetCurrentSpin()
        {
            EventDispatcher.OnNextLap();
            AttackSprite.gameObject.SetActive(false);
            FadeObjects(0);
            InputHandler.AttackEnabled = false;
            // Stops a countdown that is still running, so FinishedScale does not show a prompt
            // over the hidden radar.
            _countdownSequence.Kill();
            HideHelpObjects();
            HideHudElements();
            _tutorialReference.Countdown.DOFade(0f, 0.1f);
            CompassSprite.DOScaleX(0f, 1f).SetEase(Ease.InQuad);
            
            _compassMovement.ResetCompass();

            if (CurrentSpin == 1 || CurrentSpin == 2)
            {
                _tutorialReference.MisionTitle3.transform.DOLocalMoveX(-2000, 1.5f);
            }
            else
            {
                _tutorialReference.MisionTitle5.transform.DOLocalMoveX(-2000, 1.5f);
            }
            
            StartCoroutine(ShowNewRadar(false, 2.5f));
        }

        /// <summary>
        /// Handler for ResetSpinEvent. It resets the current stage without changing CurrentSpin:
        /// the compass, counters and HUD are cleared, GameOverText is shown, and the stage's
        /// first-encounter flags are cleared so its pause steps happen again.
        /// </summary>
        private void RepeatCurrentSpin()
        {
            EventDispatcher.OnNextLap();
            InputHandler.AttackEnabled = false;
            _enemyKilledCount = 0;
            
            ArrowSpriteRenderer.DOFade(0f, 0.05f);
            // The arrow stays inactive until ShowNewRadar turns it on again, 2.5 + 1.5 = 4 seconds
            // later.
            ArrowSpriteRenderer.gameObject.SetActive(false);
           
            _rhythmEnemyController.ThemeInitialized = false;
            HideHudElements();
            _countdownSequence.Kill();
            _scoreManager.DestroyedTutorialEnemies = 0;
            _scoreManager.DestroyedDualTutorialEnemies = 0;
            
            AttackSprite.gameObject.SetActive(false);
            FadeObjects(0);
            _tutorialReference.Countdown.DOFade(0f, 0.1f);
            
            HideHelpObjects();
            CompassSprite.DOScaleX(0f, 1f).SetEase(Ease.InQuad);
            // ShowNewRadar fades this text out again when the radar returns.
            _tutorialReference.GameOverText.DOFade(1f, 0.5f);
            
            _compassMovement.ResetCompass();

            if (CurrentSpin == 1 || CurrentSpin == 2)
            {
                _tutorialReference.MisionTitle3.transform.DOLocalMoveX(-2000, 1.5f);
            }
            else
            {
                _tutorialReference.MisionTitle5.transform.DOLocalMoveX(-2000, 1.5f);
            }
            
            // Only the flags of the stage being repeated are cleared. The other stages keep
            // theirs.
            ResetPauseSettings();

            core.utilities.AudioHelper.FadeOutAndStop("Screen_Glitch");
            StartCoroutine(ShowNewRadar(true, 2.5f));
        }

        /// <summary>
        /// Clears the first-encounter flags that belong to the current stage, so IsNewType treats
        /// those beats as new again. Other stage numbers only zero the kill count.
        /// </summary>
        private void ResetPauseSettings()
        {
            switch (CurrentSpin)
            {
                case 1:
                    _singleBlueEnemyCount = 0;
                    break;
                case 2:
                    _singleHeadEnemyCount = 0;
                    _singleTailEnemyCount = 0;
                    break;
                case 3:
                    _singlePinkEnemyCount = 0;
                    _doubleBlueEnemyCount = 0;
                    _doublePinkEnemyCount = 0;
                    _bluePinkEnemyCount = 0;
                    _pinkBlueEnemyCount = 0;
                    break;
                case 4:
                    _headBlueFrontEnemyCount = 0;
                    _headBlueBackEnemyCount = 0;
                    _bodyBlueBackEnemyCount = 0;
                    _bodyBlueFrontEnemyCount = 0;
                    break;
            }

            _enemyKilledCount = 0;
        }

        /// <summary>
        /// Waits waitTime, then restores the radar in the colours of the current CurrentSpin.
        /// Without repeat it moves to the next song: ActiveSong 1 becomes 2, Skin becomes 3 and
        /// LevelOn is saved as 2. With repeat it only fires OnSetNewSpin. After 1.5 seconds more,
        /// the theme starts again.
        /// </summary>
        private IEnumerator ShowNewRadar(bool repeat, float waitTime)
        {
            float startTime = Time.time;
            while (Time.time < startTime + waitTime)
            {
                yield return null;
            }
            AttackSprite.gameObject.SetActive(true);
            SetRadarsColor();
            FadeObjects(1);
            _tutorialReference.GameOverText.DOFade(0f, 0.5f);
            CompassSprite.DOScaleX(1f, 1f).SetEase(Ease.InQuad);
            ConeAnimator.Play("Compass_Flow");
            StartRadar();

            if (!repeat)
            {
                // Skin is always one more than the active song index.
                _nextTheme.ActiveSong++;
                _playerManager.Skin = _nextTheme.ActiveSong + 1;
                PlayerPrefs.SetInt("LevelOn", _nextTheme.ActiveSong);
                _nextTheme.HandleTutorialSpin();
            }
            else
            {
                EventDispatcher.OnSetNewSpin();
            }
            float newstartTime = Time.time;
            while (Time.time < newstartTime + 1.5f)
            {
                yield return null;
            }
            _themeManager.StartThemeManager();
            ArrowSpriteRenderer.gameObject.SetActive(true);
            // Zeroed once more, so any kill counted during the waits does not count toward the
            // stage goal.
            _enemyKilledCount = 0;
        }

        /// <summary>
        /// endFade is used as the target alpha, 0 or 1. Compass and metronome fade over 0.5
        /// seconds, and the radar and shields over 1.5 seconds.
        /// </summary>
        private void FadeObjects(int endFade)
        {
            CompassSprite.DOFade(endFade, 0.5f);
            MetronomeSprite.DOFade(endFade, 0.5f);
            RadarSprite.DOFade(endFade, 1.5f);
            ShieldOuter.DOFade(endFade, 1.5f);
            ShieldIn.DOFade(endFade, 1.5f);
            ShieldMid.DOFade(endFade, 1.5f);
        }

        /// <summary>
        /// Fades all five circles and every help text, whatever the stage, so stage 3 and 4 items
        /// do not stay visible after a reset.
        /// </summary>
        private void HideHelpObjects()
        {
            _tutorialReference.BoxBackground.DOFade(0f, 1.5f);
            _tutorialReference.Beat1.DOFade(0f, 1.5f);
            _tutorialReference.Beat2.DOFade(0f, 1.5f);
            _tutorialReference.Beat3.DOFade(0f, 1.5f);
            _tutorialReference.Beat4.DOFade(0f, 1.5f);
            _tutorialReference.Beat5.DOFade(0f, 1.5f);
            _tutorialReference.InstructionTextHelp.DOFade(0f, 1.5f);
            _tutorialReference.PlusSignHelp.DOFade(0f, 1.5f);
            _tutorialReference.SingleControlTextHelp.DOFade(0f, 1.5f);
            _tutorialReference.DoubleControlText1Help.DOFade(0f, 1.5f);
            _tutorialReference.DoubleControlText2Help.DOFade(0f, 1.5f);
        }

        /// <summary>
        /// Refreshes the localized fonts, then gives each instruction text its own material with
        /// glow power set to 1.
        /// </summary>
        private void UpdateFonts()
        {
            InstructionDefault.UpdateFont();
            InstructionSpecial.UpdateFont();
            InstructionSpecial2.UpdateFont();
            InstructionHelp.UpdateFont();
            
            UpdateMaterialFont(_tutorialReference.InstructionText);
            UpdateMaterialFont(_tutorialReference.InstructionTextSpecial);
            UpdateMaterialFont(_tutorialReference.InstructionTextSpecial2);
            UpdateMaterialFont(_tutorialReference.InstructionTextSpecial1);
        }

        private void UpdateMaterialFont(TMP_Text textObject)
        {
            // Instantiate gives this text its own material copy, so the glow power set next does
            // not change other texts that use the same font material.
            textObject.fontSharedMaterial = Instantiate(textObject.fontSharedMaterial);
            textObject.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 1f);
        }

        // TUTORIAL INSTRUCTIONS:
        private void NewTutorialBeat(EnemyBehavior beat)
        {
            _enemyToAttack = beat;
            
            if (beat.EnemyBTag == "body" || beat.EnemyBTag == "tail") return;

            // Combo and "AF" beats start a countdown only when they are not EnemyFromTutorial.
            if (beat.EnemyTutorialControl == "OubleA" || beat.EnemyTutorialControl == "OubleD" || 
                beat.EnemyTutorialControl == "ComboAD" || beat.EnemyTutorialControl == "ComboDA" ||
                beat.EnemyTutorialControl == "bodyAF" || beat.EnemyTutorialControl == "headAF")
            {
                if (beat.EnemyFromTutorial) return;
            }
            
            // "headA" and "bodyA" are the reverse: only the EnemyFromTutorial ones count.
            if (beat.EnemyTutorialControl == "headA" || beat.EnemyTutorialControl == "bodyA")
            {
                if (!beat.EnemyFromTutorial) return;
            }

            int enemiesInFront = beat.CountFrontEnemies();
            // Runs before the check below, so _doubleControl and the unmapped prompt are set even
            // when two enemies are in front and no countdown starts.
            _currentControlText = GetControlTextToUse(beat, enemiesInFront);

            if (enemiesInFront == 2) return;
            
            // "Release" and "Hold" map to their own texts. Any other prompt becomes the double tap
            // in stages 3 and 4, and the single press in stages 1 and 2.
            if (_currentControlText == "Release")
                _currentControlText = core.LocalizationManager.DictionaryLanguages["release"];
            else if (_currentControlText == "Hold")
                _currentControlText = _touchInterface ? core.LocalizationManager.DictionaryLanguages["touchandhold"] : core.LocalizationManager.DictionaryLanguages["hold"];
            else if (CurrentSpin >= 3)
                _currentControlText = _touchInterface ? core.LocalizationManager.DictionaryLanguages["doubletap"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            else
            {
                _currentControlText = _touchInterface ? core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            }
          
            // Starts at 3, so the first digit shown is the "_3" sprite of the stage colour.
            _countdownPhase = 3;
            _tutorialReference.Countdown.sprite = GetSpriteToUse();
            
            ShowCountdown();
        }

        // Show who will come:
        private void ShowCountdown()
        {
            if (_playerManager.BeingHit || _gameManager.GameHasEnded || _finishedTutorial)
            {
                HideHudElements();
                return;
            }
            
            // Replaces the field. Only the most recent pass can be killed by a reset, and that is
            // the only one still running.
            _countdownSequence = DOTween.Sequence();

            _countdownSequence.Append(_tutorialReference.Countdown.DOFade(1f, 0.01f))
                .Append(_tutorialReference.CountdownGo.transform.DOScale(1.35f, 0.25f))
                .Append(_tutorialReference.CountdownGo.transform.DOScale(1f, 0.25f))
                .AppendCallback(FinishedScale);
        }

        // Show current spin to play instructions:
        private void FinishedScale()
        {
            if (_playerManager.BeingHit || _gameManager.GameHasEnded || _finishedTutorial)
            {
                HideHudElements();
                return;
            }
            _countdownPhase--;
            if (_countdownPhase == 0)
            {
                ShowControlInstructions();
                return;
            }

            _tutorialReference.Countdown.sprite = GetSpriteToUse();
            ShowCountdown();
        }

        /// <summary>
        /// Shows the prompt in both the instruction text and the help text, then the single-key or
        /// two-key prompt chosen by _doubleControl. On touch only the text is shown, and in the
        /// two-key case the single help is also hidden.
        /// </summary>
        private void ShowControlInstructions()
        {
            _tutorialReference.Countdown.DOFade(0f, 0.1f);
            
            _tutorialReference.InstructionText.text = _currentControlText;
            _tutorialReference.InstructionTextHelp.text = _currentControlText;

            _tutorialReference.InstructionText.DOFade(1f, 0.01f);
            if (!_touchInterface)
            {
                ControlBackground.DOFade(1f, 0.01f);
            }

            if (_doubleControl)
            {
                _tutorialReference.SingleControlText.DOFade(0f, 0.01f);
                if (!_touchInterface)
                {
                    _tutorialReference.PlusSign.DOFade(1f, 0.01f);
                    _tutorialReference.DoubleControlText1.DOFade(1f, 0.01f);
                    _tutorialReference.DoubleControlText2.DOFade(1f, 0.01f);
                
                    
                    _tutorialReference.DoubleControlText1Help.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSignHelp.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2Help.DOFade(1f, 0.5f);
                }
                
                _tutorialReference.SingleControlTextHelp.DOFade(0f, 0.01f);
            }
            else
            {
                if (!_touchInterface)
                {
                    _tutorialReference.SingleControlText.DOFade(1f, 0.01f);
                    _tutorialReference.PlusSign.DOFade(0f, 0.01f);
                    _tutorialReference.DoubleControlText1.DOFade(0f, 0.01f);
                    _tutorialReference.DoubleControlText2.DOFade(0f, 0.01f);

                    _tutorialReference.DoubleControlText1Help.DOFade(0f, 0.5f);
                    _tutorialReference.PlusSignHelp.DOFade(0f, 0.5f);
                    _tutorialReference.DoubleControlText2Help.DOFade(0f, 0.5f);

                    _tutorialReference.SingleControlTextHelp.DOFade(1f, 0.01f);
                }
            }

            // Plays the beat note as the prompt appears.
            SetBeatAudio();
        }

        /// <summary>
        /// Bodies get no note.
        /// </summary>
        private void SetBeatAudio()
        {
            if (_enemyToAttack.EnemyBTag == "body") return;
            
            core.utilities.AudioHelper.LaunchTheme("Beat_Note");
        }

        /// <summary>
        /// Handler for ShowArrowBeatEvent. Sector 1 enemies, enemies that cannot be killed yet and
        /// enemies with anything in front of them get no arrow. The source filter differs from
        /// NewTutorialBeat's: here "headA" and "bodyA" join the combos that must be
        /// EnemyFromTutorial, and "AF" beats must not be.
        /// </summary>
        private void ShowArrow(EnemyBehavior enemy)
        {
            if (enemy.Sector == 1 || !enemy.EnabledToKill) return;

            if (enemy.EnemyTutorialControl == "OubleA" || enemy.EnemyTutorialControl == "OubleD" ||
                enemy.EnemyTutorialControl == "ComboAD" || enemy.EnemyTutorialControl == "ComboDA" ||
                enemy.EnemyTutorialControl == "headA" || enemy.EnemyTutorialControl == "bodyA")
            {
                if (!enemy.EnemyFromTutorial) return;
            }

            if (enemy.EnemyTutorialControl == "bodyAF" || enemy.EnemyTutorialControl == "headAF")
            {
                if (enemy.EnemyFromTutorial) return;
            }
           
            if (enemy.CountFrontEnemies() != 0)
                return;

            // The enemy itself works out where the arrow goes and how it is turned.
            var arrowPos = enemy.GetArrowPosition();
            
            ArrowGo.transform.localRotation = enemy.GetArrowRotation();
            ArrowGo.transform.position = arrowPos;

            ArrowSpriteRenderer.DOFade(1f, 0.05f);

            ArrowAnimator.enabled = true;
            ArrowAnimator.Play("arrow_showing");

        }

        /// <summary>
        /// Returns an unmapped key, "Press", "Hold", "Release" or "", and sets _doubleControl as it
        /// goes. Mostly a second key is asked for when another enemy is in front, but "D" kinds use
        /// !WasEnemyDBefore, combo BeatD always asks for it, and "head*" and "body*" fix it. An
        /// unknown control returns "" and leaves _doubleControl as it was.
        /// </summary>
        private string GetControlTextToUse(EnemyBehavior beat, int enemiesInFront)
        {
            switch (beat.EnemyTutorialControl)
            {
                case "100":
                    _doubleControl = enemiesInFront != 0;
                    return "Press";
                case "D100":
                    _doubleControl = !beat.WasEnemyDBefore;
                    return "Press";
                case "head":
                    _doubleControl = enemiesInFront != 0;
                    return "Hold";
                case "body":
                    _doubleControl = enemiesInFront != 0;
                    return "Hold";
                case "tail":
                    _doubleControl = enemiesInFront != 0;
                    // A tail left on its own is pressed, not released.
                    if (beat.TailLeftAlone)
                    {
                        return "Press";
                    }
                    return "Release";
                // Combos
                case "OubleA":
                    _doubleControl = enemiesInFront != 0;
                    return "Press";
                case "OubleD":
                    _doubleControl = !beat.WasEnemyDBefore;
                    return "Press";
                case "ComboAD":
                    _doubleControl = enemiesInFront != 0;
                    if (beat.EnemyType == "BeatD")
                    {
                        _doubleControl = true;
                    }
                    return "Press";
                case "ComboDA":
                    _doubleControl = enemiesInFront != 0;
                    if (beat.EnemyType == "BeatD")
                    {
                        _doubleControl = true;
                    }
                    return "Press";
                case "headAF":
                    _doubleControl = true;
                    return "Hold";
                case "headA":
                    _doubleControl = true;
                    return "Hold";
                case "bodyAF":
                    _doubleControl = false;
                    return "Hold";
                case "bodyA":
                    _doubleControl = false;
                    return "Hold";
            }

            return "";
        }

        /// <summary>
        /// Phase 3 gives "_3" and phase 2 gives "_2". Any other phase, including 1, gives "_1". A
        /// stage outside 1 to 4 gives Blue_3.
        /// </summary>
        private Sprite GetSpriteToUse()
        {
            switch (CurrentSpin)
            {
                case 1:
                    switch (_countdownPhase)
                    {
                        case 2:
                            return Blue_2;
                        case 3:
                            return Blue_3;
                        default:
                            return Blue_1;
                    }
                case 2:
                    switch (_countdownPhase)
                    {
                        case 2:
                            return Green_2;
                        case 3:
                            return Green_3;
                        default:
                            return Green_1;
                    }
                case 3:
                    switch (_countdownPhase)
                    {
                        case 2:
                            return Pink_2;
                        case 3:
                            return Pink_3;
                        default:
                            return Pink_1;
                    }
                case 4:
                    switch (_countdownPhase)
                    {
                        case 2:
                            return Yellow_2;
                        case 3:
                            return Yellow_3;
                        default:
                            return Yellow_1;
                    }
            }

            return Blue_3;
        }
        
        /// <summary>
        /// Handler for ExitBeatTutorialEvent. The checks run in order, so the specific "headAF" and
        /// "headA" hit cases must come before the general head check. A hit "headAF" keeps the
        /// prompt but switches it to a single hold, while an unhit head or other kinds fall to the
        /// source filter and hide the HUD.
        /// </summary>
        private void HideTexts(EnemyBehavior beat)
        {
            // Double head hit
            if (beat.EnemyBTag == "body") return;
       
            if (beat.EnemyBTag == "head" && beat.EnemyTutorialControl == "headAF" && beat.HeadIsHit)
            {
                // Sets the icon to action 11 and redraws it for the last input device.
                // HideControls sets it back to 0.
                _deviceIcon.InputActionId = 11;
                _deviceIcon.SetIcon(_inputManager.LastInput.ToString());
                _doubleControl = false;
                if (!_touchInterface)
                {
                    _tutorialReference.SingleControlText.DOFade(1f, 0.01f);
                }
                else
                {
                    _tutorialReference.InstructionTextHelp.text = core.LocalizationManager.DictionaryLanguages["hold"];
                    _tutorialReference.InstructionText.text = core.LocalizationManager.DictionaryLanguages["hold"];
                }
                _tutorialReference.PlusSign.DOFade(0f, 0.01f);
                _tutorialReference.DoubleControlText1.DOFade(0f, 0.01f);
                _tutorialReference.DoubleControlText2.DOFade(0f, 0.01f);
                return;
            }
            // Tail hit before release the head
            if (beat.EnemyBTag == "tail" && beat.EnemyTutorialControl == "tailBehind")
            {
                _deviceIcon.InputActionId = 11;
                _deviceIcon.SetIcon(_inputManager.LastInput.ToString());
                HideHudElements();
                return;
            }
            // Single head hit
            if (beat.EnemyBTag == "head" && beat.EnemyTutorialControl == "headA" && beat.HeadIsHit)
            {
                _doubleControl = false;
                if (!_touchInterface)
                {
                    _tutorialReference.SingleControlText.DOFade(1f, 0.01f);
                }
                else
                {
                    _tutorialReference.InstructionTextHelp.text = core.LocalizationManager.DictionaryLanguages["hold"];
                    _tutorialReference.InstructionText.text = core.LocalizationManager.DictionaryLanguages["hold"];
                }
                _tutorialReference.PlusSign.DOFade(0f, 0.01f);
                _tutorialReference.DoubleControlText1.DOFade(0f, 0.01f);
                _tutorialReference.DoubleControlText2.DOFade(0f, 0.01f);
                return;
            }
            // Any other head that was hit keeps its prompt. On touch it becomes the hold text.
            if (beat.EnemyBTag == "head" && beat.HeadIsHit)
            {
                if (_touchInterface)
                {
                    _tutorialReference.InstructionTextHelp.text = core.LocalizationManager.DictionaryLanguages["hold"];
                    _tutorialReference.InstructionText.text = core.LocalizationManager.DictionaryLanguages["hold"];
                }
                return;
            } 
            
            // Not buton control candalized:
            if (beat.EnemyTutorialControl == "OubleA" || beat.EnemyTutorialControl == "OubleD" ||
                beat.EnemyTutorialControl == "ComboAD" || beat.EnemyTutorialControl == "ComboDA"
                || beat.EnemyTutorialControl == "headAF" || beat.EnemyTutorialControl == "bodyAF")
            {
                if (beat.EnemyFromTutorial) return;
            }
            
            if (beat.EnemyTutorialControl == "headA" || beat.EnemyTutorialControl == "bodyA")
            {
                if (!beat.EnemyFromTutorial) return;
            }

            HideHudElements();
        }

        /// <summary>
        /// Also the handler for game over and shield hits. It puts back the default single-press
        /// text, hides the arrow and starts HideControls, which fades the prompts 0.35 seconds
        /// later.
        /// </summary>
        private void HideHudElements()
        {
            // In stage 4 the help text goes back to the double-tap or key text.
            if (CurrentSpin == 4)
            {
                _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["doubletap"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            }
            StartCoroutine(HideControls());
            
            _currentControlText = _touchInterface ? core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
         
            ArrowSpriteRenderer.DOFade(0f, 0.05f);
            ArrowAnimator.Play("arrow_idle");
        }

        /// <summary>
        /// The 0.35 second delay lets the prompt stay on screen for a moment after the beat leaves.
        /// Then the icon goes back to action 0 and every prompt element fades.
        /// </summary>
        private IEnumerator HideControls()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 0.35f)
            {
                yield return null;
            }
            
            _deviceIcon.InputActionId = 0;
            _deviceIcon.SetIcon(_inputManager.LastInput.ToString());
            
            ControlBackground.DOFade(0f, 0.01f);
            _tutorialReference.InstructionText.DOFade(0f, 0.2f);
            _tutorialReference.SingleControlText.DOFade(0f, 0.2f);
            _tutorialReference.PlusSign.DOFade(0f, 0.2f);
            _tutorialReference.DoubleControlText1.DOFade(0f, 0.2f);
            _tutorialReference.DoubleControlText2.DOFade(0f, 0.2f);
            _tutorialReference.InstructionTextSpecial.DOFade(0f, 0.1f);
            _tutorialReference.InstructionTextSpecial1.DOFade(0f, 0.1f);
            _tutorialReference.InstructionTextSpecial2.DOFade(0f, 0.1f);
          
        }

        // UPDATE CONTROL BUTTON:
        private void EnterBeat(EnemyBehavior beat)
        {
            if (beat.EnemyBTag == "tail")
            {
                TailInfo();
            }
            
            if (IsNewType(beat))
            {
               InputHandler.AttackEnabled = false;
               StartCoroutine(WaitEnter(beat));
            }
        }

        /// <summary>
        /// The short delay comes before NewTypeOfBeat. Attack stays off until then.
        /// </summary>
        private IEnumerator WaitEnter(EnemyBehavior beat)
        {
            float startTime = Time.time;
            while (Time.time < startTime + 0.05f)
            {
                yield return null;
            }
            NewTypeOfBeat();
        }
        
        /// <summary>
        /// Switches both texts to the release text. After 0.5 seconds SetPressAgain puts the help
        /// text back to the stage default, but the instruction text keeps the release text.
        /// </summary>
        private void TailInfo()
        {
            core.utilities.AudioHelper.LaunchTheme("Beat_Note");
            _currentControlText = core.LocalizationManager.DictionaryLanguages["release"];
            _tutorialReference.InstructionTextHelp.text = core.LocalizationManager.DictionaryLanguages["release"];
            _tutorialReference.InstructionText.text = _currentControlText;
            StartCoroutine(SetPressAgain());
        }

        /// <summary>
        /// Stage 1 returns to press, stage 2 to hold, and stages 3 and 4 to double tap.
        /// </summary>
        private IEnumerator SetPressAgain()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }

            if (CurrentSpin == 1)
            {
                _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            }else if (CurrentSpin == 2)
            {
                _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["touchandhold"] : core.LocalizationManager.DictionaryLanguages["hold"];
            }
            else
            {
                _tutorialReference.InstructionTextHelp.text = _touchInterface ? core.LocalizationManager.DictionaryLanguages["doubletap"] : core.LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            }
        }

        // UPDATE ENTER BEATS KILLED:
        private void KilledBeat(EnemyBehavior beat)
        {
            if (_enemyKilledCount >= 5) return;
            if (beat.EnemyBTag == "head") return;
            if (beat.EnemyType == "BeatD") return;
           
            SetDataKilledBeat();
        }

        /// <summary>
        /// Handler for BeatKilledDEvent. Heads and events where EnemyDLife is 1 are not counted.
        /// </summary>
        private void KilledBeatD(EnemyBehavior beat)
        {
            if (_enemyKilledCount >= 5) return;
            if (beat.EnemyBTag == "head") return;
            if(beat.EnemyDLife == 1) return;
            
            SetDataKilledBeat(); 
        }

        /// <summary>
        /// Adds one kill and crosses the matching circle. The third kill, for example, turns Beat3
        /// into the stage's cross sprite. Above 5 no circle changes, but the count still rises when
        /// called from ResumeOnTail.
        /// </summary>
        private void SetDataKilledBeat()
        {
            var cross = GetBeatCrossSprite();

            _enemyKilledCount++;

            if (_enemyKilledCount == 1) 
                _tutorialReference.Beat1.sprite = cross;
            
            else if (_enemyKilledCount == 2)
                _tutorialReference.Beat2.sprite = cross;
            
            else if (_enemyKilledCount == 3)
                _tutorialReference.Beat3.sprite = cross;
            
            else if (_enemyKilledCount == 4)
                _tutorialReference.Beat4.sprite = cross;
            
            else if (_enemyKilledCount == 5) 
                _tutorialReference.Beat5.sprite = cross;
        }
        
        /// <summary>
        /// The cross sprite for the stage, with the blue cross as the fallback.
        /// </summary>
        private Sprite GetBeatCrossSprite()
        {
            switch (CurrentSpin)
            {
                case 1:
                    return _tutorialReference.BeatACross;
                case 2:
                    return _tutorialReference.BeatBCross;
                case 3:
                    return _tutorialReference.BeatDCross;
                case 4:
                    return _tutorialReference.BeatYCross;
            }

            return _tutorialReference.BeatACross;
        }
        
        // PAUSE STEP:
        private void NewTypeOfBeat()
        {
            if (_specialBlueBehind && _metronomeDetector.CollidingBeats.Count < 2) return;
            
            StartCoroutine(PauseChecker());
            _wasOnPause = true;
            EventDispatcher.OnPauseStepTutorial(true);
            InputHandler.AttackEnabled = true;
        }

        /// <summary>
        /// After 1.5 seconds it ends the pause if nothing is colliding, or if the only colliding
        /// beat is a tail. Any other case stays paused until ResumePause, ResumeOnTail or
        /// EventOnDualRelease ends it.
        /// </summary>
        private IEnumerator PauseChecker()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 1.5f)
            {
                yield return null;
            }
            
            if (_metronomeDetector.CollidingBeats.Count == 0)
            {
                _wasOnPause = false;
                EventDispatcher.OnPauseStepTutorial(false);
            }

            if (_metronomeDetector.CollidingBeats.Count == 1 &&  _metronomeDetector.CollidingBeats.FirstOrDefault().EnemyBTag == "tail")
            {
                _wasOnPause = false;
                EventDispatcher.OnPauseStepTutorial(false);
            }
        }

        /// <summary>
        /// Handler for AttackEnemyBasicEvent. It only ends a pause this class opened, and not while
        /// a tail is the first colliding beat, which ResumeOnTail handles after a press. The enemy
        /// type argument is not read.
        /// </summary>
        private void ResumePause(string enemyType)
        {
            if (!_wasOnPause) return;
            if(_metronomeDetector.IsFirstBeatTail()) return;
            
            _wasOnPause = false;
            _wasOnPressResume = true;
            EventDispatcher.OnPauseStepTutorial(false);
        }

        /// <summary>
        /// Stages 1 and 2 only. After a press has resumed and the first colliding beat is a tail,
        /// it destroys that beat itself and counts it toward Update's goal of 3. It also crosses a
        /// circle and ends the pause.
        /// </summary>
        private void ResumeOnTail()
        {
            if (CurrentSpin == 3 || CurrentSpin == 4) return;
            if (!_wasOnPressResume) return;
            if (!_metronomeDetector.IsFirstBeatTail()) return;
            
            _wasOnPause = false;
            _wasOnPressResume = false;
            _metronomeDetector.DestroyCollidingEnemy();
            _scoreManager.DestroyedTutorialEnemies++;
            
            SetDataKilledBeat();
            
            _metronomeDetector.StopAllSparkles();
            EventDispatcher.OnPauseStepTutorial(false);
        }

        // PAUSE FROM DUAL RELEASE BLUE SOB ENEMY
        private void EventOnDual()
        {
        }

        /// <summary>
        /// Handler for BeatReleaseEvent. It acts only in the "bodyA" pause mode: it clears that
        /// mode, marks the pause as resumed by press and ends it.
        /// </summary>
        private void EventOnDualRelease()
        {
            if (!_specialBlueBehind || _bodyBlueBackEnemyCount != 1) return;
            _specialBlueBehind = false;
            _wasOnPause = false;
            _wasOnPressResume = true;
            EventDispatcher.OnPauseStepTutorial(false);
        }

        // PAUSE ON MOVEMENT:
        private void BeatMoved(EnemyBehavior beat)
        {
            if (_showedMovement) return;
            if (beat.EnemyBTag == "head" || beat.EnemyBTag == "body" || beat.InPool || beat.BodyDestroyed || beat.IsDead) return;
            if (beat.EnemyBTag == "" && beat.EnemyType == "BeatB" ) return;
            
            _showedMovement = true;
            EventDispatcher.OnPauseStepTutorial(true);
            
            _tutorialReference.MovementArrowGo.transform.position = beat.PositionInRadar;
            
            var arrowRot = beat.GetArrowRotation();

            // The arrow follows the beat's direction, turned a further 107 degrees about z.
            _tutorialReference.MovementArrowGo.transform.localRotation = arrowRot * Quaternion.Euler(0f, 0f, 107f);
            // Quarter 3 flips the arrow only in y, quarter 4 does not flip it, and any other
            // quarter flips it in both x and y.
            switch (beat.Quarter)
            {
                case 3:
                    _tutorialReference.MovementArrow.flipX = false;
                    _tutorialReference.MovementArrow.flipY = true;
                    break;
                case 4:
                    _tutorialReference.MovementArrow.flipX = false;
                    _tutorialReference.MovementArrow.flipY = false;
                    break;
                default:
                    _tutorialReference.MovementArrow.flipX = true;
                    _tutorialReference.MovementArrow.flipY = true;
                    break;
            }
            
            _tutorialReference.MovementArrow.DOFade(1f, 0.5f);
            _tutorialReference.MovementArrowAnimator.Play("arrow_showing");
            StartCoroutine(DisappearArrow());
        }

        /// <summary>
        /// Fades the arrow out and ends the pause that BeatMoved opened.
        /// </summary>
        private IEnumerator DisappearArrow()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 1.55f)
            {
                yield return null;
            }
            _tutorialReference.MovementArrow.DOFade(0f, 0.25f);
            _tutorialReference.MovementArrowAnimator.Play("arrow_idle");
            EventDispatcher.OnPauseStepTutorial(false);
        }

        /// <summary>
        /// The checks run in order and the first match sets its flag and returns true, once per
        /// flag. Because the single BeatA check comes first, the first "OubleA" BeatA counts as a
        /// single blue when no single blue has come yet. The next one matches the double check.
        /// </summary>
        bool IsNewType(EnemyBehavior beat)
        {
            if (beat.EnemyType == "BeatA" && _singleBlueEnemyCount == 0)
            {
                _singleBlueEnemyCount = 1;
                return true;
            }

            if (beat.EnemyType == "BeatD" && _singlePinkEnemyCount == 0)
            {
                _singlePinkEnemyCount = 1;
                return true;
            }

            if (beat.EnemyType == "BeatB" && beat.EnemyBTag == "head" && _singleHeadEnemyCount == 0)
            {
                _singleHeadEnemyCount = 1;
                return true;
            }
            if (CurrentSpin == 1 || CurrentSpin == 2)
            {
                if (beat.EnemyType == "BeatB" && beat.EnemyBTag == "tail" && _singleTailEnemyCount == 0)
                {
                    // A tail that cannot be killed, or is dead, clears the head flag instead, so
                    // the next head pauses again.
                    if (!beat.EnabledToKill || beat.IsDead)
                    {
                        _singleHeadEnemyCount = 0;
                        return false;
                    }
                    _singleTailEnemyCount = 1;
                    return true;
                }
            }
            if (beat.EnemyType == "BeatA" && beat.EnemyTutorialControl == "OubleA" && _doubleBlueEnemyCount == 0)
            {
                _doubleBlueEnemyCount = 1;
                return true;
            }

            if (beat.EnemyType == "BeatD" && beat.EnemyTutorialControl == "OubleD" && _doublePinkEnemyCount == 0)
            {
                // Lets BeatMoved show the movement arrow again for this beat kind.
                _showedMovement = false;
                _doublePinkEnemyCount = 1;
                return true;
            }

            if (beat.EnemyTutorialControl == "ComboAD" && _bluePinkEnemyCount == 0)
            {
                _bluePinkEnemyCount = 1;
                return true;
            }

            if (beat.EnemyTutorialControl == "ComboDA" && _pinkBlueEnemyCount == 0)
            {
                _pinkBlueEnemyCount = 1;
                return true;
            }

            if (beat.EnemyType == "BeatB" && beat.EnemyBTag == "head" && beat.EnemyTutorialControl == "headAF" &&
                _headBlueFrontEnemyCount == 0)
            {
                _headBlueFrontEnemyCount = 1;
                return true;
            }

            if (beat.EnemyType == "BeatB" && beat.EnemyBTag == "head" && beat.EnemyTutorialControl == "headA" &&
                _headBlueBackEnemyCount == 0)
            {
                _headBlueBackEnemyCount = 1;
                return true;
            }

            // The first "bodyAF" body swaps to the special instruction texts and the two-key
            // prompt. On touch the third special text is set to the single-press text, and the key
            // prompts stay hidden.
            if (beat.EnemyBTag == "body" && beat.EnemyTutorialControl == "bodyAF" && _bodyBlueFrontEnemyCount == 0)
            {
                _tutorialReference.InstructionText.DOFade(0f, 0.1f);
                _tutorialReference.InstructionTextSpecial.DOFade(1f, 0.1f);
                _tutorialReference.InstructionTextSpecial1.DOFade(1f, 0.1f);
                if (_touchInterface)
                {
                    _tutorialReference.InstructionTextSpecial2.text = core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"];
                }
                _tutorialReference.InstructionTextSpecial2.DOFade(1f, 0.1f);
                _tutorialReference.SingleControlText.DOFade(0f, 0.5f);
                
                if (!_touchInterface)
                {
                    _tutorialReference.DoubleControlText1.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSign.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2.DOFade(1f, 0.5f);
                    
            
                    _tutorialReference.DoubleControlText1Help.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSignHelp.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2Help.DOFade(1f, 0.5f);
                }
        
                _tutorialReference.SingleControlTextHelp.DOFade(0f, 0.5f);

                _bodyBlueFrontEnemyCount = 1;
                return true;
            }

            if (beat.EnemyBTag == "body" && beat.EnemyTutorialControl == "bodyA" && _bodyBlueBackEnemyCount == 0)
            {
                // Unlike "bodyAF", this also turns on the two-beat pause mode read by
                // NewTypeOfBeat and EventOnDualRelease.
                _specialBlueBehind = true;
                _tutorialReference.InstructionText.DOFade(0f, 0.1f);
                _tutorialReference.InstructionTextSpecial.DOFade(1f, 0.1f);
                _tutorialReference.InstructionTextSpecial1.DOFade(1f, 0.1f);
                if (_touchInterface)
                {
                    _tutorialReference.InstructionTextSpecial2.text = core.LocalizationManager.DictionaryLanguages["synchScndTitleMobile"];
                }
                _tutorialReference.InstructionTextSpecial2.DOFade(1f, 0.1f);
                _tutorialReference.SingleControlText.DOFade(0f, 0.5f);
                
                if (!_touchInterface)
                {
                    _tutorialReference.DoubleControlText1.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSign.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2.DOFade(1f, 0.5f);
                    
                    _tutorialReference.DoubleControlText1Help.DOFade(1f, 0.5f);
                    _tutorialReference.PlusSignHelp.DOFade(1f, 0.5f);
                    _tutorialReference.DoubleControlText2Help.DOFade(1f, 0.5f);
                }
        
                _tutorialReference.SingleControlTextHelp.DOFade(0f, 0.5f);

                _bodyBlueBackEnemyCount = 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets _finishedTutorial first, so countdown callbacks still running hide the HUD instead
        /// of showing a prompt. It then hides everything, pools the beats, turns attack on and
        /// saves the finished state and level 0. After 3 seconds it loads the next scene.
        /// </summary>
        private void FinishTutorial()
        {
            _finishedTutorial = true;
            
            ArrowSpriteRenderer.DOFade(0f, 0.05f);
            ArrowSpriteRenderer.gameObject.SetActive(false);
            _metronomeDetector.StopAllSparkles();
            
            FadeObjects(0);
            _tutorialReference.Countdown.DOFade(0f, 0.1f);
            
            HideHelpObjects();
            HideHudElements();
            CompassSprite.DOScaleX(0f, 1f).SetEase(Ease.InQuad);

            _enemyGeneration.AssignAllBeatsToPool();
            
            InputHandler.AttackEnabled = true;
            _scoreManager.DestroyedTutorialEnemies = 0;
            _scoreManager.DestroyedDualTutorialEnemies = 0;
            
            CompassSprite.DOFade(0f, 2.5f);
            RadarSprite.DOFade(0f, 2.5f);
            MetronomeSprite.DOFade(0f, 2.5f);
            
            _playerSaveManager.SaveFinishedTutorial(true);
            _playerSaveManager.UpdateCurrentPlayer();

            PlayerPrefs.SetInt("LevelOn", 0);
            PlayerPrefs.SetInt("LevelOnDefault", 0);

            // GetInt returns 0 for a missing key, so without that key the sonar scene is loaded.
            // Any other value loads the main menu.
            StartCoroutine(
                PlayerPrefs.GetInt("TutorialFromMenu") == 0 ? GoToSonar() : GoToMenu()
                );

        }

        /// <summary>
        /// Waits 3 seconds so the fades started above can finish before the scene changes.
        /// </summary>
        private IEnumerator GoToSonar()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 3f)
            {
                yield return null;
            }
            LoadScene.LoadNewScene("SonarScene");
        }
        
        private IEnumerator GoToMenu()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 3f)
            {
                yield return null;
            }
            LoadScene.LoadNewScene("MainMenuScene");
        }
    }
}
