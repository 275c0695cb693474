using System.Collections.Generic;
using core.utilities;
using Game;
using UnityEngine;

namespace Music
{
    /// <summary>
    /// Holds one playlist GameObject per theme, indexed by the song number.
    /// </summary>
    public class PlaylistManager : MonoBehaviour
    {
        public List<GameObject> PlaylistControllers = new();
        private AudioManager _audioManager;

        private void Awake()
        {
            _audioManager = Finder.FindAudioManager();
            UpdateMusicVolume();
        }

        private void UpdateMusicVolume()
        {
            for (var i = 0; i < PlaylistControllers.Count; i++)
            {
                // Each controller needs an AudioSource; the volume is set once in Awake, not on
                // later changes.
                PlaylistControllers[i].GetComponent<AudioSource>().volume = _audioManager.MusicVolume;
            }
        }
    }
}
