/*
 * Shows elapsed and total song time as "m:s / m:s" while a song plays, and sets Time.timeScale
 * from a percentage. Dispatcher events drive the timer: song start reads the theme length and
 * starts counting, song or game end stops it, and a scene change zeroes the elapsed time. Game
 * over, except in the Tutorial scene, stops counting and restores normal speed.
 */
using System;
using core;
using core.configs;
using core.utilities;
using Game;
using Koreographer;
using Music;
using TMPro;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class SongTimer : MonoBehaviour {

        public TextMeshProUGUI TimerText;
        public float TimescaleModifier = 1f;
        private bool _addTime;
        private string _currentSongStr;
        private float _currentSongLength;
        private SongManager _songManager;
        private ClipController _clipController;
        private GameManager _gameManager;
        private NextTheme _nextTheme;

        private void Awake()
        {
            EventDispatcher.GameOverEvent += GameIsOver;
            EventDispatcher.SongEndedEvent += StopCounting;
            EventDispatcher.GameEndedEvent += StopCounting;
            EventDispatcher.SongStartEvent += StartCounting;
            EventDispatcher.SceneChangeEvent += SetProgressZero;
            
            _clipController = Finder.FindClipController();
            _gameManager = FindObjectOfType<GameManager>();
            _nextTheme = FindObjectOfType<NextTheme>();
            _songManager = Finder.FindSongManager();
        }
    
        private void OnDestroy()
        {
            EventDispatcher.GameOverEvent -= GameIsOver;
            EventDispatcher.SongEndedEvent -= StopCounting;
            EventDispatcher.GameEndedEvent -= StopCounting;
            EventDispatcher.SongStartEvent -= StartCounting;
            EventDispatcher.SceneChangeEvent -= SetProgressZero;
        }
        
        private void GameIsOver()
        {
            if(_gameManager.OnScene == "Tutorial")
            {
                return;
            }
            _addTime = false;
            // 100 percent gives Time.timeScale 1.
            TimescaleModifier = 100;
            ApplyNewTimescale();
        }
        
        private void Update()
        {
            if(_addTime)
            {
                UpdateUiTime();
            }
        }

        public void ApplyNewTimescale(TMP_InputField timescaleText = null)
        {
            if(timescaleText != null)
            {
                TimescaleModifier = Parse.StringToFloat(timescaleText.text);
            }
            // The modifier is a percentage: 50 gives a timeScale of 0.5.
            Time.timeScale = TimescaleModifier / 100;
        }

        private void GetSongLength()
        {
            _currentSongLength = (float) _clipController.ThemeLength;
            SetTotalSongLength();
        }
        
        private void SetTotalSongLength()
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(_currentSongLength);
            // Minutes and seconds are not padded, so a 65-second song shows "1:5".
            _currentSongStr = timeSpan.Minutes+":"+ timeSpan.Seconds;
        }

        private void UpdateUiTime()
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(_songManager.TimePassed);
            TimerText.text = timeSpan.Minutes+":"+ timeSpan.Seconds + " / "+ _currentSongStr;
        }
    
        private void StartCounting()
        {
            _addTime = true;
            GetSongLength();
            
            // When ActiveSong is above 11, TimePassed keeps its earlier value at song start
            // instead of being reset to zero.
            if(_nextTheme.ActiveSong > 11)
                return;
            
            _songManager.TimePassed = 0;
        }

        private void SetProgressZero()
        {
            _songManager.TimePassed = 0;
        }

        private void StopCounting()
        {
            _addTime = false;
        }
    }
}
