using SonicBloom.Koreo;
using SonicBloom.Koreo.Players;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Audio references of the sound synchronisation screen, on the "AudioReferencer" object next
    /// to the SynchronizingController. PlayerManager plays SynchClip on MusicPlayer SongDelay
    /// seconds after the first synchronise press.
    /// </summary>
    public class AudioReference : MonoBehaviour
    {
        public SimpleMusicPlayer MusicPlayer;
        public Koreography SynchClip;
        /// <summary>
        /// Seconds between the first synchronise press and the start of the clip.
        /// </summary>
        public float SongDelay;
    }
}
