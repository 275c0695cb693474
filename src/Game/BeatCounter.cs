using core.utilities;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Counts the beats of the synchronisation clip while it plays and hands each one to the
    /// SynchronizingController, which measures the player's taps against the count. The beats are
    /// read from the music player's sample time and the clip's tempo; the first beat is the one at
    /// the start of the clip.
    /// </summary>
    public class BeatCounter : MonoBehaviour
    {
        private AudioReference _audioReference;
        private Koreographer.SynchronizingController _synchronizingController;
        private int _countedBeats;
        private bool _counting;

        /// <summary>
        /// Starts counting from the first beat. PlayerManager calls it right before the clip is
        /// loaded and played, so the count begins with the clip.
        /// </summary>
        public void StartCounting()
        {
            _audioReference = Finder.FindAudioReference();
            _synchronizingController = Finder.FindSynchronizingController();
            _countedBeats = 0;
            _counting = true;
        }

        private void Update()
        {
            // A paused or stopped clip adds no beats.
            if (!_counting || !_audioReference.MusicPlayer.IsPlaying) return;

            var synchClip = _audioReference.SynchClip;
            var sampleTime = _audioReference.MusicPlayer.GetSampleTimeForClip(synchClip.SourceClip.name);
            var samplesPerBeat = synchClip.SampleRate * 60d / synchClip.GetBPM(sampleTime);
            // The beat at sample 0 is the first, so at 60 BPM the count is 1 during the first
            // second, 2 during the next, and so on.
            var beatsReached = (int) (sampleTime / samplesPerBeat) + 1;

            // A long frame can pass more than one beat; each one is counted.
            while (_countedBeats < beatsReached)
            {
                _countedBeats++;
                _synchronizingController.CountBeats();
            }
        }
    }
}
