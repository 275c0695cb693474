/*
 * Holds the timing state for the active theme's audio: the lead-in countdown, the beat length and
 * the sample-to-unit scale used to turn Koreography events into beat times. InitEventIDs picks the
 * track IDs for the current level. InitializeLeadIn either schedules playback or starts it at
 * once, and Update counts the lead-in down in unscaled time and starts the clip when it runs out.
 * The GetBeatTime methods read LeadInTimeLeft through DelayedSampleTime, so their results depend
 * on how much lead-in remains when they are called.
 */
using System.Collections.Generic;
using core;
using core.configs;
using core.utilities;
using Game;
using Player;
using SonicBloom.Koreo;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace Koreographer
{
    public class ClipController : MonoBehaviour
    {
        [Tooltip("The amount of time in seconds to provide before playback of the audio begins.  Changes to this value are not immediately handled during the lead-in phase while playing in the Editor.")]
        public float LeadInTime;

        [Tooltip("The Event IDs of the tracks to use for target generation.")]
        [EventID]
        public List<string> EventID = new List<string>();
        
        [Tooltip("The number of milliseconds (both early and late) within which input will be detected as a Hit.")]
        [Range(8f, 150f)]
        public float HitRangeInMs = 80;
        
        [Tooltip("The number of units traversed per second by Beat Objects.")]
        public float NoteSpeed = 1;

        public Music.ThemeReferencer ThemeReferencer;
        public Music.NextTheme NextTheme;
        public TrackProbability TrackProbability;

        #region Time-keeping Variable Members
        public float LeadInTimeLeft;
        public float TimeLeftToPlay;
        public decimal BeatLengthInSeconds;
        public float SamplesPerUnit;

        private GameManager _gameManager;
        private PlayerManager _playerManager;
        #endregion

        #region Detail Properties
        public decimal ThemeBPM
        {
            get
            {
                var currentKoreo = ThemeReferencer.KoreographyThemes[NextTheme.ActiveSong];
                return (decimal)currentKoreo.GetBPM(0);
            }
        }

        public decimal ThemeLength => (decimal)ThemeReferencer.KoreographyThemes[NextTheme.ActiveSong].SourceClip.length;

        public int SampleRate => ThemeReferencer.KoreographyThemes[NextTheme.ActiveSong].SampleRate;
        #endregion

        #region Calculated Values
        /// <summary>
        /// Negative sample offset for the remaining lead-in, scaled by pitch; e.g. pitch 1 with 2 s
        /// left at 44100 Hz gives -88200, and the value is 0 once the lead-in is over.
        /// </summary>
        public int DelayedSampleTime => 0 - (int)(ThemeReferencer.AudioCom[NextTheme.ActiveSong].pitch * LeadInTimeLeft * SampleRate);
        #endregion


        private void Start()
        {
            core.EventDispatcher.SongEndedEvent += ResetData;
            core.EventDispatcher.GameEndedEvent += ResetData;

            _gameManager = Finder.FindGameManager();
            _playerManager = Finder.FindPlayerManager();
        }

        private void OnDestroy()
        {
            core.EventDispatcher.SongEndedEvent -= ResetData;
            core.EventDispatcher.GameEndedEvent -= ResetData;
        }
        
        public void InitEventIDs()
        {
            if(_gameManager == null)
            {
                _gameManager = Finder.FindGameManager();
            }
            
            if(_playerManager == null)
            {
                _playerManager = Finder.FindPlayerManager();
            }

            #region Get Tracks
            NextTheme.ActiveSong = PlayerPrefs.GetInt("LevelOn");
            _playerManager.Skin = NextTheme.ActiveSong + 1;
            // Short-circuits, so IsNextThemeUnlocked is only asked for themes 0 to 10.
            NextTheme.NextThemeIsUnlocked = NextTheme.ActiveSong <= 10 && NextTheme.IsNextThemeUnlocked();

            var gameOnTutorial = _gameManager.OnScene == "Tutorial";
            var chosenTracks = TrackProbability.GetCurrentTracks(gameOnTutorial);

            // GetCurrentTracks returns a new list, so appending the master ID does not alter the
            // configured theme tracks.
            EventID = chosenTracks;
            EventID.Add(EventIDs.Master);
            #endregion
        }

        private void ResetData()
        {
            // In the default mode with the next theme unlocked, the lead-in and track IDs are kept
            // for the next song.
            if (_gameManager.GetModePlaying() == "Default" && NextTheme.NextThemeIsUnlocked)
            {
                return;
            }
            
            // With LeadInTime at 0, the next InitializeLeadIn starts the clip immediately from
            // time 0.
            LeadInTime = 0;
            LeadInTimeLeft = 0f;
            EventID.Clear();
        }

        public void InitializeLeadIn()
        {
            if (LeadInTime > 0f)
            {
                LeadInTimeLeft = LeadInTime;
                // Update starts playback when this reaches zero, which is earlier than the
                // lead-in's end by the Koreographer event delay.
                TimeLeftToPlay = LeadInTime - SonicBloom.Koreo.Koreographer.Instance.EventDelayInSeconds;
            }
            else 
            {
                // A zero or negative lead-in skips the wait and starts that many seconds into the
                // clip, e.g. -2 starts at 2 s.
                ThemeReferencer.AudioCom[NextTheme.ActiveSong].time = -LeadInTime;
                ThemeReferencer.AudioCom[NextTheme.ActiveSong].Play();
            }
        }

        public float GetBeatTime(KoreographyEvent evt)
        {
            // SamplesPerUnit must be set first. Example: offset 0, event at sample 44100 and
            // SamplesPerUnit 44100 give 1 * 10 = 10. Rounding to 3 decimals lets the result be
            // compared by equality with grid times rounded the same way.
            var myTime = Mathf.Abs((DelayedSampleTime - evt.StartSample) / SamplesPerUnit) * 10;
            
            return (float)System.Math.Round(myTime, 3);
        }

        public float GetBeatTimeEternal(KoreographyEvent evt)
        {
            // Same as GetBeatTime but kept to 4 decimals, for the theme that uses the finer
            // rounding.
            var myTime = Mathf.Abs((DelayedSampleTime - evt.StartSample) / SamplesPerUnit) * 10;
            
            return (float)System.Math.Round(myTime, 4);
        }
        
        public decimal GetBeatTimeInDecimal(KoreographyEvent evt)
        {
            return (decimal)(System.Math.Abs((DelayedSampleTime - evt.StartSample) / SamplesPerUnit) * 10d);
        }

        private void Update()
        {
            if (LeadInTimeLeft > 0f)
            {
                // Unscaled time keeps the countdown running when the time scale is changed or set
                // to 0.
                LeadInTimeLeft = Mathf.Max(LeadInTimeLeft - Time.unscaledDeltaTime, 0);
            }
            if (TimeLeftToPlay > 0f)
            {
                TimeLeftToPlay -= Time.unscaledDeltaTime;
                if (TimeLeftToPlay <= 0f)
                {
                    // The countdown usually passes zero partway through a frame; starting at that
                    // overshoot places the audio where it would be had it started exactly on time.
                    ThemeReferencer.AudioCom[NextTheme.ActiveSong].time = -TimeLeftToPlay;
                    ThemeReferencer.AudioCom[NextTheme.ActiveSong].Play();
                    TimeLeftToPlay = 0f;
                }
            }
        }
    }
}
