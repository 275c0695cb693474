/*
 * Spins the radar around its z axis with an endless DOTween rotation, fades the cone in, shows the
 * shield as it spins and records the live enemies that enter its trigger. StartCompassMovement
 * looks up the scene objects and must run before SetupRadarAndStartRotation. The first setup call
 * builds the tween, and later calls only retime it. Each completed turn checks whether the song
 * has ended and, if so, starts the next theme. Dispatcher events stop the spin on game over, pause
 * it for tutorial steps and switch the cone clip during a spree.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Code.Scripts.Game.UI;
using DG.Tweening;
using Game;
using Koreographer;
using Music;
using Player;
using TMPro;
using UnityEngine;
using Time = UnityEngine.Time;

namespace Radar
{
    public class CompassMovement : MonoBehaviour
    {
        public tk2dSprite ConeSprite;
        public tk2dSpriteAnimator ConeAnimator;
        public tk2dSprite MetronomeLineSprite;
        public List<GameObject> VisibleEnemies = new List<GameObject>();
        public float RadarDelay;
        /// <summary>
        /// Seconds for one full turn, which is also the length of one tween loop.
        /// </summary>
        public decimal RotationTime;
        public RhythmEnemyController RhythmEnemyController;
        public TextMeshProUGUI DelayLabel;
        public ThemeManager ThemeManager;
        public NextTheme NextTheme;
        public ShieldRadar ShieldRadar;

        public float ConeDelay = 0.25f;
        private const float SpeedChangeTime = 4.5f;
        private float _degreeSeconds;

        private Transform _myTransform;
        private Tweener _rotationTween;
        private ObjectReference _objectReference;
        private GameManager _gameManager;
        private PlayerManager _playerManager;
        private PauseController _pauseController;
        private bool _initialized;
        private bool _firstRotation;
        private Quaternion _initialRotation;
        private bool _tutorialPaused;

        private void Awake()
        {
            // Each handler added here is removed in OnDestroy, so a destroyed compass gets no more
            // dispatcher calls.
            core.EventDispatcher.GameOverEvent += GameEnded;
            core.EventDispatcher.FinishedSongEvent += GameEnded;
            core.EventDispatcher.PauseStepTutorialEvent += OnTutorialPause;
            core.EventDispatcher.ConeOnSpreeEvent += OnConeSpree;
            core.EventDispatcher.ConeOffSpreeEvent += OffConeSpree;
            
            _myTransform = transform;

            core.configs.Shields.RefillShield(0);
        }

        public void StartCompassMovement()
        {
            _initialRotation = Quaternion.identity;
            _initialized = true;
            _firstRotation = false;
            _playerManager = FindObjectOfType<PlayerManager>();
            _pauseController = FindObjectOfType<PauseController>();
            _gameManager = FindObjectOfType<GameManager>();
            _objectReference = FindObjectOfType<ObjectReference>();

            _gameManager.SetSceneOn();

            // The spin time comes from the rhythm controller and the player's delay comes from
            // settings. The label is formatted with the invariant culture, so it shows a dot as
            // the decimal mark on every device.
            RotationTime = RhythmEnemyController.GetRadarSpin();
            RadarDelay = core.configs.Settings.GetPlayersDelay();
            DelayLabel.text = RadarDelay.ToString(CultureInfo.InvariantCulture);
            
            ThemeManager.InitThemeStart();
        }

        private void OnDestroy()
        {
            _playerManager?.CompassStopped();
            
            core.EventDispatcher.GameOverEvent -= GameEnded;
            core.EventDispatcher.FinishedSongEvent -= GameEnded;
            core.EventDispatcher.PauseStepTutorialEvent -= OnTutorialPause;
            core.EventDispatcher.ConeOnSpreeEvent -= OnConeSpree;
            core.EventDispatcher.ConeOffSpreeEvent -= OffConeSpree;
        }

        /// <summary>
        /// Puts the radar back to its starting rotation, resets the shield display to x1 with a
        /// short shake and kills the spin tween. Clearing _firstRotation makes the next setup call
        /// build a new tween rather than retime the killed one.
        /// </summary>
        public void ResetCompass()
        {
            transform.rotation = _initialRotation;
            core.configs.Shields.RefillShield(0);
            _objectReference.ShieldTag.text = "x" + 1;
            
            _objectReference.ShieldText.DOShakePosition(.15f, new Vector3(10, 2.5f ,0), 7, 0, false)
                .SetLoops(4);

            _rotationTween.Kill();
            _firstRotation = false;
        }

        /// <summary>
        /// TogglePause flips the tween's state, so only a real change between paused and unpaused
        /// reaches it. A repeated pause or resume would otherwise undo the previous one.
        /// </summary>
        private void OnTutorialPause(bool paused)
        {
            if (!paused && !_tutorialPaused)
                return;
            
            if (paused && _tutorialPaused)
                return;

            _tutorialPaused = paused;
            _rotationTween.TogglePause();
        }
        
        /// <summary>
        /// On the first call, this starts the endless spin and the delayed cone fade-in. On later
        /// calls, the running tween keeps going with a new end value and duration. The shield then
        /// shows for one turn in Default mode, except while song index 12 is active; in other modes
        /// it shows only while shields are not at zero.
        /// </summary>
        public void SetupRadarAndStartRotation(decimal radarSpin)
        {
            RotationTime = radarSpin;
            Debug.Log("****************------Compass Speed changed to: " + RotationTime + " - " + 
                      _firstRotation);
            if (!_firstRotation)
            {
                RotateEndless();
                StartCoroutine(ConeStart());
            }
            else
            {
                _rotationTween.ChangeEndValue(new Vector3(0,0,-360), (float) RotationTime);

                if (_gameManager.GetModePlaying() == "Default" )
                {
                    if (NextTheme.ActiveSong == 12)
                        return;

                    StartCoroutine(ShieldRadar.AppearShield((float) RotationTime));
                }
                else if(!core.configs.Shields.IsShieldZero())
                {
                    StartCoroutine(ShieldRadar.AppearShield((float) RotationTime));
                }
            }
        }

        private void RotateEndless()
        {
            _firstRotation = true;
            _playerManager.CompassIsMoving();
            // Adds -360 degrees on the local z axis per loop with a linear ease. Incremental
            // endless loops keep turning from where the last loop ended, and every loop end calls
            // StartNewTheme.
            _rotationTween = _myTransform.DORotate(new Vector3(0, 0, -360), (float) RotationTime, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear)
                .SetLoops(-1, LoopType.Incremental)
                .OnStepComplete(StartNewTheme);
        }
        
        /// <summary>
        /// Polls Time.time each frame until ConeDelay seconds have passed. It then scales and fades
        /// in the cone and metronome line over one second and shows the shield for one turn.
        /// </summary>
        private IEnumerator ConeStart()
        {
            float startTime = Time.time;
            while (Time.time < startTime + ConeDelay)
            {
                yield return null;
            }
            ConeSprite.DOScaleX(1, 1).SetEase(Ease.InQuad);
            ConeAnimator.Play("Compass_Flow");
            MetronomeLineSprite.DOFade(1, 1).SetEase(Ease.InQuad);
            StartCoroutine(ShieldRadar.AppearShield((float) RotationTime));
        }

        /// <summary>
        /// Runs at the end of each turn, so a new theme only starts on a turn boundary after
        /// ThemeManager reports that the song ended; pause is unblocked at the same point.
        /// </summary>
        private void StartNewTheme()
        {
            if (!ThemeManager.SongEnded)
                return;
            
            ThemeManager.InitThemeStart();
            ThemeManager.SongEnded = false;
            _pauseController.BlockPause = false;
        }

        /// <summary>
        /// Fades the cone to white over 2.75 seconds, but only while it is not fully opaque.
        /// </summary>
        public void ConeAppear()
        {
            if (ConeSprite.color.a < 1)
            {
                ConeSprite.DOColor(core.configs.Colors.White, 2.75f);
            }
        }

        private void SpeedChangePhase(bool accelerating)
        {
            _rotationTween.Kill();

            var tween = _myTransform.DORotate(new Vector3(0, 0, -90), SpeedChangeTime, RotateMode.LocalAxisAdd);
            tween.SetEase(accelerating ? Ease.InSine : Ease.OutSine).OnComplete(RotateEndless);
        }

        /// <summary>
        /// Only active, live enemies that are not pooled are recorded, one list entry per enter
        /// event.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            var enemyBehavior = other.GetComponent<Enemies.EnemyBehavior>();
            if (enemyBehavior == null || !enemyBehavior.isActiveAndEnabled || enemyBehavior.EnemyIsDead()
                || enemyBehavior.InPool)
            {
                return;
            }

            VisibleEnemies.Add(other.gameObject);
        }


        /// <summary>
        /// Exit uses the same dead and pooled filters but not the active check. Removing an object
        /// that is not in the list leaves the list unchanged.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            var enemyBehavior = other.GetComponent<Enemies.EnemyBehavior>();
            if (enemyBehavior == null || enemyBehavior.EnemyIsDead() || enemyBehavior.InPool)
            {
                return;
            }

            VisibleEnemies.Remove(other.gameObject);
        }

        /// <summary>
        /// Kills every tween on the radar's transform, the spin included, except in the Tutorial
        /// scene, where the radar keeps turning.
        /// </summary>
        private void GameEnded()
        {
            if (_gameManager.OnScene == "Tutorial")
                return;
            
            _myTransform.DOKill();
        }

        private void OnConeSpree()
        {
            ConeAnimator.Play("Compass_Flow_Spree");
        }
        
        private void OffConeSpree()
        {
            ConeAnimator.Play("Compass_Flow");
        }

    }
}
