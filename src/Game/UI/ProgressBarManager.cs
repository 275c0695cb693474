/*
 * Fills a full-width progress bar through a shader float as the current song plays. Events set the
 * pace: song start fixes the duration the bar represents, song end resets it (except for song 11),
 * and a scene change always resets it. FixedUpdate writes TimePassed divided by that duration to
 * the "_Progress" property until the game ends.
 */
using Koreographer;
using Music;
using Player;
using Radar;
using UnityEngine;

namespace Game.UI
{
    public class ProgressBarManager : MonoBehaviour
    {
        public Renderer ProgressRenderer;

        public Renderer BackgroundRenderer;

        public ClipController ClipController;

        public NextTheme NextTheme;

        public CompassModifier CompassModifier;

        private SongManager _songManager;

        private GameManager _gameManager;

        private PlayerManager _playerManager;

        /// <summary>
        /// Set once per song in StartProgress, so later start events leave the duration unchanged
        /// until a reset clears it.
        /// </summary>
        private bool _startedProgress;

        private float _clipTime;

        private float _nextStepValue;
        private static readonly int ShaderProgress = Shader.PropertyToID("_Progress");

        private void Start()
        {
            _songManager = FindObjectOfType<SongManager>();
            _gameManager = FindObjectOfType<GameManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            core.EventDispatcher.SongStartEvent += StartProgress;
            core.EventDispatcher.SongEndedEvent += ResetProgress;
            core.EventDispatcher.SceneChangeEvent += SetProgressZero;
            // Visible world width of the orthographic camera. For example, size 5 at 1920x1080
            // gives 5*2*1920/1080 ≈ 17.78 units.
            double baseValue = Camera.main.orthographicSize * 2d * Screen.width / Screen.height;
            transform.localScale = new Vector3((float)baseValue, 3.1f, 1);
        }

        private void OnDestroy()
        {
            core.EventDispatcher.SongStartEvent -= StartProgress;
            core.EventDispatcher.SongEndedEvent -= ResetProgress;
            core.EventDispatcher.SceneChangeEvent -= SetProgressZero;
        }

        private void StartProgress()
        {
            // Song 12 never starts the bar.
            if(_startedProgress || NextTheme.ActiveSong == 12) return;
            if(NextTheme.ActiveSong == 11 && _gameManager.GetModePlaying() == "Plus")
            {
                _clipTime = 295f;
                _startedProgress = true;
            }
            else if(NextTheme.ActiveSong == 11 && _gameManager.GetModePlaying() == "Default")
            {
                if(_playerManager.PlusUnlocked)
                {
                    _clipTime = 295f;
                    _startedProgress = true;
                }
                else gameObject.SetActive(false);
            }
            else
            {
                // The two steps cancel: ThemeLength 180 and BombTime 150 give offset 30 and
                // _clipTime 150, which equals BombTime.
                float offsetTime = (float)ClipController.ThemeLength - CompassModifier.BombTime;
                _clipTime = (float)ClipController.ThemeLength - offsetTime;
                _startedProgress = true;
            }
        }

        private void FixedUpdate()
        {
            if(!(_startedProgress && !_gameManager.GameHasEnded)) return;
            // No clamp is applied. For example, TimePassed 75 with _clipTime 150 writes 0.5, and
            // times past _clipTime write values above 1.
            _nextStepValue = _songManager.TimePassed / _clipTime;
            ProgressRenderer.material.SetFloat(ShaderProgress, _nextStepValue);
        }

        private void ResetProgress()
        {
            // For song 11 the bar keeps its last value when the song ends. Only a scene change
            // zeroes it then.
            if(NextTheme.ActiveSong == 11) return;
            SetProgressZero();
        }

        private void SetProgressZero()
        {
            _startedProgress = false;
            _nextStepValue = 0;
            ProgressRenderer.material.SetFloat(ShaderProgress, 0);
        }
    }
}
