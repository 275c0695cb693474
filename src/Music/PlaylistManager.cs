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
                // Both of a playlist's AudioSources, as it alternates songs between them; the
                // volume is set once in Awake, not on later changes.
                foreach (var source in PlaylistControllers[i].GetComponents<AudioSource>())
                {
                    source.volume = _audioManager.MusicVolume;
                }
            }
        }
    }
}
