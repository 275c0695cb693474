using DarkTonic.MasterAudio;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The player's music and sound effects volumes, from 0 to 1. It sits on "_gamemanager", so
    /// the values live across scenes; they are also kept in PlayerPrefs for the next start
    /// (settings.json holds only the display and language options). Music goes to the Master Audio
    /// playlists, sound effects to the sound groups.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public float MusicVolume = 1f;
        public float SfxVolume = 1f;

        private const string MusicVolumeKey = "MusicVolume";
        private const string SfxVolumeKey = "SfxVolume";

        private void Awake()
        {
            // Until the player moves a slider the inspector values stand.
            if (PlayerPrefs.HasKey(MusicVolumeKey)) MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey);
            if (PlayerPrefs.HasKey(SfxVolumeKey)) SfxVolume = PlayerPrefs.GetFloat(SfxVolumeKey);
            MasterAudio.MasterVolumeLevel = SfxVolume;
        }

        /// <summary>
        /// Keeps the music volume and sets it on every playlist of the scene. PlaylistManager sets
        /// it again on the sonar scene's playlists when that scene starts.
        /// </summary>
        public void UpdateMusicValue(float value)
        {
            MusicVolume = value;
            PlayerPrefs.SetFloat(MusicVolumeKey, value);

            foreach (var playlist in PlaylistController.Instances)
            {
                foreach (var source in playlist.GetComponents<AudioSource>())
                {
                    source.volume = value;
                }
            }
        }

        /// <summary>
        /// Keeps the sound effects volume and sets it as Master Audio's master level, which every
        /// sound group plays under. A group's own volume is no place for it: AudioHelper.LaunchTheme
        /// sets that again on each play.
        /// </summary>
        public void UpdateSfxValue(float value)
        {
            SfxVolume = value;
            PlayerPrefs.SetFloat(SfxVolumeKey, value);
            MasterAudio.MasterVolumeLevel = value;
        }
    }
}
