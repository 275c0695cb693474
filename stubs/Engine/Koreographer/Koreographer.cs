// Stand-in for Koreographer's SonicBloom.Koreo.Koreographer component and IKoreographedPlayer: a headless version
// for the game's scripts. It keeps the list of loaded Koreography, the event delay and the music playback controller
// (the player that reports song time). Event callbacks are left out: nothing in the game registers for them.
using System.Collections.Generic;
using UnityEngine;

namespace SonicBloom.Koreo
{
    /// <summary>A music source that reports the playing time of a clip in samples.</summary>
    public interface IKoreographedPlayer
    {
        int GetSampleTimeForClip(string clipName);
        int GetTotalSampleTimeForClip(string clipName);
        bool GetIsPlaying(string clipName);
        float GetPitch(string clipName);
        string GetCurrentClipName();
    }

    /// <summary>The Koreographer: the loaded Koreography, the event delay and the music playback controller.</summary>
    public class Koreographer : MonoBehaviour
    {
        private static Koreographer _instance;

        static Koreographer()
        {
            StandIn.Engine.Resetting += () => _instance = null;
        }

        /// <summary>Host API for scene setups: the Koreography loaded from the start (LoadKoreography adds here).</summary>
        public List<Koreography> LoadedKoreography = new List<Koreography>();

        /// <summary>The first Koreographer that woke (or, before any woke, the one found in the scene).</summary>
        public static Koreographer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Koreographer>();
                }
                return _instance;
            }
        }

        public IKoreographedPlayer musicPlaybackController { get; set; }

        public float EventDelayInSeconds { get; set; }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public void LoadKoreography(Koreography koreo)
        {
            if (koreo != null && !LoadedKoreography.Contains(koreo))
            {
                LoadedKoreography.Add(koreo);
            }
        }

        public void UnloadKoreography(Koreography koreo) => LoadedKoreography.Remove(koreo);

        public Koreography GetKoreographyAtIndex(int idx) => idx >= 0 && idx < LoadedKoreography.Count ? LoadedKoreography[idx] : null;
    }
}
