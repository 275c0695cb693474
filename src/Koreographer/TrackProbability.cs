/*
 * Holds per-theme lists of Koreography track IDs with a probability for each, indexed by theme
 * number. GetCurrentTracks picks the theme from the tutorial spin or the saved level and returns
 * its track IDs in order; GetTrackProbability looks up a track by that same position.
 * SetDataFileThemes appends themes from a loaded collection and then starts the theme set-up in
 * RhythmEnemyController, which relies on this data.
 */
using System.Collections.Generic;
using Music;
using SonicBloom.Koreo;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace Koreographer
{
    public class TrackProbability : MonoBehaviour
    {
        public NextTheme NextTheme;
        public RhythmEnemyController RhythmEnemyController;
        public Game.TutorialManager TutorialManager;
        [SerializeField]
        public List<ThemeList> ThemesAndTracks;
        
        
        private Dictionary<string, int> _myDictionary;
        
        #region Class Variables
        [System.Serializable]
        public class ThemesCollection
        {        
            public ThemeList[] Themes;
        }

        
        [System.Serializable]
        public class ThemeList
        {
            public string Theme;
            public List<ThemeTracks> MyTracks;

        }

        [System.Serializable]
        public class ThemeTracks
        {
            [EventID]
            public string Track;
            public int Probability;
        }
        
        #endregion
        private void Awake()
        {
        }
        
        public int GetTrackProbability(int track)
        {
            // Indexes by NextTheme.ActiveSong, not by the theme chosen in GetCurrentTracks; a
            // track position past the list returns 0.
            if (track < ThemesAndTracks[NextTheme.ActiveSong].MyTracks.Count)
            {
                return ThemesAndTracks[NextTheme.ActiveSong].MyTracks[track].Probability;
            }
            
            return 0;
        }
        
        public List<string> GetCurrentTracks(bool onTutorial)
        {
            var chosenTheme = 0;
            
            if (onTutorial)
            {
                // Tutorial spins map to themes 14 to 17; spin 1 and any other value fall back to
                // 14.
                switch (TutorialManager.CurrentSpin)
                { 
                    case 0:
                        chosenTheme = 14;
                        break;
                    
                    case 2:
                        chosenTheme = 15;
                        break;
                    
                    case 3:
                        chosenTheme = 16;
                        break;

                    case 4:
                        chosenTheme = 17;
                        break; 
                    
                    default:
                        chosenTheme = 14;
                        break;
                        
                }
            }
            else
            {
                chosenTheme = PlayerPrefs.GetInt("LevelOn");
            }
            
            
            var themeTracks = ThemesAndTracks[chosenTheme].MyTracks;
            // A new list, so callers can add to it without changing MyTracks.
            var tracks = new List<string>();


            for (var i = 0; i < themeTracks.Count; i++)
            {
                tracks.Add(themeTracks[i].Track);
            }

            return tracks;
        }

        public void SetDataFileThemes(ThemesCollection fileThemes)
        {
            for (var j = 0; j < fileThemes.Themes.Length; j++)
            {
                var theme = new ThemeList
                {
                    Theme = fileThemes.Themes[j].Theme,
                    MyTracks = fileThemes.Themes[j].MyTracks,
                };
                // Appended, so entries already in the list keep the lower theme indices.
                ThemesAndTracks.Add(theme);
            }
            
            RhythmEnemyController.InitializeTheme();
        }
    }
}
