/*
 * Backs a debug menu. It sets the global time scale from a percentage and toggles autoplay,
 * perfect autoplay, beat colliders and a song timer through buttons whose colour holds their
 * on/off state. While a song runs, it writes elapsed versus total time to a label. Dispatcher
 * events start and stop that timer and restore normal speed on game over.
 */
using core;
using Koreographer;
using core.configs;
using core.utilities;
using Game;
using Radar;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class DebugOptions : MonoBehaviour
    {
        /// <summary>
        /// Percentage of normal speed: ApplyNewTimescale divides it by 100, so 50 gives
        /// Time.timeScale 0.5.
        /// </summary>
        public float TimescaleModifier = 1f;
        public MetronomeDetector RadarCollider;
        public TextMeshProUGUI TimerText;
        public GameObject SongTimer;

        private bool _addTime;
        private string _currentSongStr;
        private float _currentSongLength;

        private SongManager _songManager;
        private ClipController _clipController;
        private GameManager _gameManager;

        private void Awake()
        {
            EventDispatcher.GameOverEvent += GameIsOver;
            EventDispatcher.SongEndedEvent += StopCounting;
            EventDispatcher.GameEndedEvent += StopCounting;
            EventDispatcher.SongStartEvent += StartCounting;
            _clipController = Finder.FindClipController();
            _gameManager = FindObjectOfType<GameManager>();
            _songManager = Finder.FindSongManager();
        }

        private void OnDestroy()
        {
            EventDispatcher.GameOverEvent -= GameIsOver;
            EventDispatcher.SongEndedEvent -= StopCounting;
            EventDispatcher.GameEndedEvent -= StopCounting;
            EventDispatcher.SongStartEvent -= StartCounting;
        }

        private void Update()
        {
            if (_addTime)
            {
                UpdateUiTime();
            }
        }

        private void GameIsOver()
        {
            // The tutorial keeps its time scale and running timer on game over. Elsewhere the
            // timer stops and speed returns to 100 percent.
            if (_gameManager.OnScene == "Tutorial")
            {
                return;
            }
            _addTime = false;
            TimescaleModifier = 100;
            ApplyNewTimescale();
        }

        public void ApplyNewTimescale(TMP_InputField timescaleText = null)
        {
            if (timescaleText != null)
            {
                // The field text is parsed as a percentage, so "200" gives double speed.
                TimescaleModifier = Parse.StringToFloat(timescaleText.text);
            }
            Time.timeScale = TimescaleModifier / 100f;
        }

        public void AutoPlay(Image button)
        {
            HandleButtonColor(button);
            // After the toggle the colour is either green or red, and green is passed as enabled.
            EventDispatcher.OnAutoplay(button.color != Colors.MenuButtons.RedDisabled);
        }

        public void AutoPlayPerfect(Image button)
        {
            HandleButtonColor(button);
            EventDispatcher.OnAutoplayPerfect(button.color != Colors.MenuButtons.RedDisabled);
        }

        public void ShowBeatColliders(Image button)
        {
            HandleButtonColor(button);
            // Only raises the event; the button's state is not passed along.
            EventDispatcher.OnShowColliders();
        }

        public void ShowSongTimer(Image button)
        {
            HandleButtonColor(button);
            var enableTimer = button.color != Colors.MenuButtons.RedDisabled;
            GetSongLength();
            SongTimer.SetActive(enableTimer);
        }

        private void GetSongLength()
        {
            _currentSongLength = (float) _clipController.ThemeLength;
            SetTotalSongLength();
        }

        private void SetTotalSongLength()
        {
            var time = System.TimeSpan.FromSeconds(_currentSongLength);
            // Minutes and seconds are not zero-padded and hours are dropped, so 125 s gives "2:5"
            // and 3700 s gives "1:40".
            _currentSongStr = time.Minutes + ":" + time.Seconds;
        }

        private void UpdateUiTime()
        {
            var newTime = System.TimeSpan.FromSeconds(_songManager.TimePassed);
            TimerText.text = newTime.Minutes + ":" + newTime.Seconds + " / " + _currentSongStr;
        }

        private void StartCounting()
        {
            _addTime = true;
            // The length is reread at each song start so the total matches the current theme.
            GetSongLength();
        }

        private void StopCounting()
        {
            _addTime = false;
        }

        private void HandleButtonColor(Image button)
        {
            // Red turns green; any other colour, including green, turns red.
            button.color = button.color == Colors.MenuButtons.RedDisabled ? Colors.MenuButtons.GreenEnabled : Colors.MenuButtons.RedDisabled;
        }
    }
}
