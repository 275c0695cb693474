/*
 * Builds, for the active theme, a table per track of where its events fall on a fixed beat grid,
 * and picks from it the beats of each radar spin. InitializeTheme runs set-up in a fixed order:
 * load the theme, have ClipController choose track IDs and start the lead-in, fetch each track's
 * events, derive the beat length from BPM and beats per spin, then record each event's time and,
 * for every grid slot, whether an event has that exact time. SetNewCycleBeats reads one spin's
 * slots into three parallel lists.
 */
using System.Collections.Generic;
using System.Linq;
using core;
using core.configs;
using core.objects;
using core.utilities;
using Menus;
using Radar;
using SonicBloom.Koreo;
using UnityEngine;

namespace Koreographer
{
    public class RhythmEnemyController : MonoBehaviour
    {
        /// <summary>
        /// BeatsPerCycle, BeatsPerCycleTracks and BeatsPerCycleID are appended together in
        /// SetNewCycleBeats, so one index refers to the same beat in all three: its event and time,
        /// its track index and beat ID, and its beat ID and time.
        /// </summary>
        public List<KeyValuePair<KoreographyEvent, float>> BeatsPerCycle = new List<KeyValuePair<KoreographyEvent, float>>();
        public List<KeyValuePair<int, int>> BeatsPerCycleTracks = new List<KeyValuePair<int, int>>();
        public List<KeyValuePair<int, float>> BeatsPerCycleID = new List<KeyValuePair<int, float>>();
        /// <summary>
        /// One entry per ClipController.EventID, in the same order, so an index here is also the
        /// track index passed to TrackProbability.
        /// </summary>
        public readonly List<TrackInfo> AllTracks = new List<TrackInfo>();
        
        #region Beat Members
        /// <summary>
        /// Slots in one radar spin; ChangeRadarsSpeed sets it to 64 divided by speed, and it must
        /// not be 0, since the beat length divides by it.
        /// </summary>
        public int NumberOfBeatsPerSpin;
        #endregion

        #region Referencers and Managers
        public CompassModifier CompassModifier;
        public CyclesController CyclesController;
        public Music.NextTheme NextTheme;
        public Music.ThemeManager ThemeManager;
        private ClipController _clipCtrl;
        private Music.ThemeReferencer _themeReferencer;
        private Game.GameManager _gameManager;
        private Player.PlayerManager _playerManager;
        #endregion
        
        #region Old Calculation Leftovers
        private decimal _possibleTotalBeats;
        #endregion
        
        
        #region Track Probability
        private TrackProbability _trackProbability;
        #endregion

        #region OnChangedSpeed
        public bool FirstChange;
        public bool SpeedChangedAccelerating;
        #endregion

        #region Switching Themes
        private int _beatID;
        private int _activeSong;
        private bool _allStarted;
        public bool ThemeInitialized;

        #endregion
        
        #region Starting Scripts

        private void Awake()
        {
            
            core.EventDispatcher.SpeedChangeEvent += ChangeRadarsSpeed;
            core.EventDispatcher.SongEndedEvent += EndSongReset;
        }

        private void OnDestroy()
        {
            core.EventDispatcher.SpeedChangeEvent -= ChangeRadarsSpeed;
            core.EventDispatcher.SongEndedEvent -= EndSongReset;
        }

        private void EndSongReset()
        {
            ThemeInitialized = false;
        }

        public void ResetAllLists()
        {
            // Marks the theme as set up while emptying its data; EndSongReset clears the flag
            // again.
            ThemeInitialized = true;
            BeatsPerCycle.Clear();
            BeatsPerCycleTracks.Clear();
            BeatsPerCycleID.Clear();
            for (var i = 0; i < AllTracks.Count; i++)
            {
                AllTracks[i].AllPossibleBeats.Clear();
                AllTracks[i].AllRealBeats.Clear();
                AllTracks[i].TrackEvents.Clear();
            }

            AllTracks.Clear();
        }
        
        private void Start()
        {
            GetReferencers();
            _allStarted = true;
        }

        public void InitializeTheme()
        {
            // Start may not have run yet when this is reached from
            // TrackProbability.SetDataFileThemes, so references are fetched here first.
            if (!_allStarted)
            {
                GetReferencers();
                _allStarted = true;
            }

            NextTheme.ActiveSong = PlayerPrefs.GetInt("LevelOn");
            _playerManager.Skin = NextTheme.ActiveSong + 1;
            
            _activeSong = NextTheme.ActiveSong;

            // SetAllDataTheme swaps out theme 0's playlist and Koreography, so it is only run for
            // other themes.
            if (_activeSong != 0)
            {
                SetAllDataTheme();
            }
            
            // InitEventIDs must run before InitializeAllTracks, which reads EventID, and
            // InitializeLeadIn before the beat times are taken, since GetBeatTime depends on the
            // remaining lead-in.
            _clipCtrl.InitEventIDs();
            _clipCtrl.InitializeLeadIn();
            
            _themeReferencer.KoreographyThemes[_activeSong] = SonicBloom.Koreo.Koreographer.Instance.GetKoreographyAtIndex(0);
            
            InitializeAllTracks();
            InitializeBeatData();
            
            // Needed before the Assign methods, since GetBeatTime divides by SamplesPerUnit.
            _clipCtrl.SamplesPerUnit = _clipCtrl.SampleRate / _clipCtrl.NoteSpeed;
            CompassModifier.GetMasterTrack();
            
            // Theme 12 rounds both event times and grid times to 4 decimals instead of 3; the two
            // must use the same precision for the equality check to find matches.
            if (_activeSong == 12)
            {
                AssignTimingEventsTracksEternal();
                AssignMasterBeatsTracksEternal();
                return;
            }
            
            AssignTimingEventsTracks();
            AssignMasterBeatsTracks();
        }

        private void SetAllDataTheme()
        {
            var playlistManager = FindObjectOfType<Music.PlaylistManager>();

            playlistManager.PlaylistControllers[0].SetActive(false);
            playlistManager.PlaylistControllers[_activeSong].SetActive(true);
            
            if (_gameManager.OnScene == "SonarScene")
            {
                FindObjectOfType<Game.EffectsController>().ChangeAudioSource(_activeSong);
            }
            
            _themeReferencer.MasterAudioKoreo.UnloadKoreography(_themeReferencer.KoreographyThemes[0]);
            _themeReferencer.MasterAudioKoreo.LoadKoreography(_themeReferencer.KoreographyThemes[_activeSong]);
            _themeReferencer.Playlists[_activeSong].MutePlaylist();
            _themeReferencer.MusicPlayers[_activeSong].LoadSong(_themeReferencer.KoreographyThemes[_activeSong], 0, true);
        }

        private void GetReferencers()
        {
            _trackProbability = GetComponent<TrackProbability>();
            _clipCtrl = GetComponent<ClipController>();
            _themeReferencer = Finder.FindThemeReferencer();
            _playerManager = Finder.FindPlayerManager();
            _gameManager = Finder.FindGameManager();
        }
        #endregion

        #region General Initializers

        private void InitializeAllTracks()
        {
            for (var i = 0; i < _clipCtrl.EventID.Count; i++)
            {
                var koreo = _themeReferencer.KoreographyThemes[_activeSong];
                var trackID = _clipCtrl.EventID[i];
                var track = koreo.GetTrackByID(trackID);
                
                var trackInfo = new TrackInfo
                {
                    TrackEvents = track.GetAllEvents()
                };
                
                AllTracks.Add(trackInfo);
            }
        }
        #endregion
        
        #region Time Reflant methods
        private void InitializeBeatData()
        {
            _clipCtrl.BeatLengthInSeconds = GetBeatLength();
            
            // Number of grid slots in the whole clip, e.g. 180 s / 0.125 s = 1440.
            _possibleTotalBeats = _clipCtrl.ThemeLength / _clipCtrl.BeatLengthInSeconds;
        }
        
        private decimal GetBeatLength()
        {
            // E.g. at 120 BPM a 64-slot spin lasts 4 compasses of 2 s, 8 s in all, giving 0.125 s
            // per slot; 32 and 128 slots give the same 0.125 s because the compass count scales
            // with them.
            return GetRadarSpin() / NumberOfBeatsPerSpin;
        }
        #endregion

        #region Track Beats

        private void AssignTimingEventsTracks()
        {
            for(var i = 0; i < AllTracks.Count; i++)
            {
                for (var j = 0; j < AllTracks[i].TrackEvents.Count; j++)
                {
                    var beatEvent = AllTracks[i].TrackEvents[j];
                    var timingTime = _clipCtrl.GetBeatTime(beatEvent);
                    
                    AllTracks[i].AllRealBeats.Add(beatEvent, timingTime);
                }
            }
        }
        
        private void AssignTimingEventsTracksEternal()
        {
            for(var i = 0; i < AllTracks.Count; i++)
            {
                for (var j = 0; j < AllTracks[i].TrackEvents.Count; j++)
                {
                    var beatEvent = AllTracks[i].TrackEvents[j];
                    var timingTime = _clipCtrl.GetBeatTimeEternal(beatEvent);

                    AllTracks[i].AllRealBeats.Add(beatEvent, timingTime);
                }
            }
        }
        
        private void AssignMasterBeatsTracks()
        {
            // Grid slot i starts at BeatLength * i seconds, rounded to 3 decimals; each track gets
            // one flag per slot, so slot i is position i in every track's AllPossibleBeats.
            for (int i = 0, length = Mathf.RoundToInt((float)_possibleTotalBeats); i < length; i++)
            {
                var time = (float)System.Math.Round((_clipCtrl.BeatLengthInSeconds * i), 3);
                    
                for (var j = 0; j < AllTracks.Count; j++)
                {
                    var beatExists = CheckIfBeatExistsInTrack(time, AllTracks[j]);
                    AllTracks[j].AllPossibleBeats.Add(time, beatExists);
                }
            }
        }
        
        private void AssignMasterBeatsTracksEternal()
        {
            for (var i = 0; i < Mathf.RoundToInt((float)_possibleTotalBeats); i++)
            {
                var time = (float)System.Math.Round((_clipCtrl.BeatLengthInSeconds * i), 4);

                for (var j = 0; j < AllTracks.Count; j++)
                {
                    var beatExists = CheckIfBeatExistsInTrack(time, AllTracks[j]);
                    AllTracks[j].AllPossibleBeats.Add(time, beatExists);
                }
            }
        }
        
        
        private bool CheckIfBeatExistsInTrack(float time, TrackInfo track)
        {
            // Exact float equality, so an event counts only if its rounded time equals the slot
            // time exactly.
            return track.AllRealBeats.ContainsValue(time);
        }
        #endregion
        
        #region Calculations
        public decimal GetCompassLength()
        {
            // Four sub-compasses per compass; e.g. 120 BPM gives 0.5 s per sub-compass and 2 s per
            // compass.
            return GetSubCompassLength() * 4;
        }
        
        public decimal GetSubCompassLength()
        {
            var bpm = _clipCtrl.ThemeBPM;
            var length = 60 / bpm;
            
            return length;
        }

        public decimal GetRadarSpin()
        {
            var compassLength = GetCompassLength();
            double compassesPerSpin = 4;

            // Any value other than 32 or 128 keeps 4 compasses per spin.
            if (NumberOfBeatsPerSpin == 32)  // Speed 2
                compassesPerSpin = 2;
            else
            {
                if (NumberOfBeatsPerSpin == 128) // Speed 0-5
                    compassesPerSpin = 8;
            } 

            var radarSpinLength = (compassLength * (decimal) compassesPerSpin);
            return radarSpinLength;
        }
        #endregion
        
        #region Set Beats

        public void SetNewCycleBeats(int index)
        {
            // Beat IDs restart at 1 for each cycle, but the lists are not cleared here;
            // ResetAllLists does that.
            _beatID = 0;
            // Covers the spin that ends just before index: e.g. index 128 with 64 per spin reads
            // slots 64 to 127.
            for (var i = index - NumberOfBeatsPerSpin; i < index; i++)
            {
                for (var j = 0; j < AllTracks.Count; j++)
                {
                    if (j >= AllTracks.Count)
                    {
                        return;
                    }
                    
                    var track = AllTracks[j];
                    
                    // Skips slots past the end of this track and slots where the grid step found
                    // no event.
                    if (i >= track.AllPossibleBeats.Count || !track.AllPossibleBeats.Values.ElementAt(i)) continue;

                    var time = track.AllPossibleBeats.Keys.ElementAt(i);
                    var beatExists = CheckIfBeatExistsInTrack(time, track);
       
                    // A track index past the active theme's MyTracks gets probability 0, so the
                    // master track appended last to EventID is skipped whenever it lies beyond
                    // that list.
                    if (!beatExists || _trackProbability.GetTrackProbability(j) == 0 || track.AllRealBeats.Count == 0) continue;

                    // If several events in the track share this time, only the first one found is
                    // used.
                    var current = track.AllRealBeats.FirstOrDefault(x => x.Value.Equals(time)).Key;
                    
                    _beatID++;
                    
                    BeatsPerCycle.Add(new KeyValuePair<KoreographyEvent, float> (current, time));
                    BeatsPerCycleTracks.Add(new KeyValuePair<int, int>(j, _beatID));
                    BeatsPerCycleID.Add(new KeyValuePair<int, float>(_beatID, time));
                }
            }
        }

        private bool CheckIfBeatIsDouble(float time)
        {
            return BeatsPerCycle.FirstOrDefault(x => x.Value.Equals(time)).Key != null;
        }
        #endregion

        #region Events & Delegates

        private void ChangeRadarsSpeed(float speed)
        {
            // Beats on screen are returned to the pool before the grid size changes.
            Finder.FindEnemiesHolder().AssignAllBeatsToPoolNoAnimation();
            SpeedChangedAccelerating = speed > 1;
            // Truncates: speed 1 gives 64, 2 gives 32, 0.5 gives 128.
            NumberOfBeatsPerSpin = (int)(64 / speed);
            
            Debug.Log("Changin " + NumberOfBeatsPerSpin);
            
            if (NumberOfBeatsPerSpin == 128 && CyclesController.Cycle == 1)
            {
                FirstChange = !FirstChange;
            }
            
            // Only the beat length and slot count are recomputed; the per-track slot tables built
            // in InitializeTheme are left as they are.
            InitializeBeatData();
        }
        #endregion
    }
}
