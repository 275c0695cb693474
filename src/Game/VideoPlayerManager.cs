/*
 * Controls the scene's VideoPlayer from dispatcher events. A song start plays a 2.5-second intro,
 * holds it paused, then resumes 11.1 seconds later, while pause and game-over events pause it.
 * _isPlaying tracks whether the player was last told to play. _gameplayInit marks the hold, during
 * which pause and resume requests are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

namespace Game
{
    public class VideoPlayerManager : MonoBehaviour
    {
        private VideoPlayer _videoPlayer;

        private bool _isPlaying;

        private bool _gameplayInit;

        private void Awake()
        {
            core.EventDispatcher.SongStartEvent += StartVideo;
            core.EventDispatcher.GameOverEvent += PauseVideoOnGameOver;
            core.EventDispatcher.PauseEvent += PauseHandling;

            _videoPlayer = GetComponent<VideoPlayer>();
            // Preparing in Awake loads the clip before the first song start, so playback can begin
            // without a load delay.
            _videoPlayer.Prepare();
        }

        private void OnDestroy()
        {
            core.EventDispatcher.SongStartEvent -= StartVideo;
            core.EventDispatcher.GameOverEvent -= PauseVideoOnGameOver;
            core.EventDispatcher.PauseEvent -= PauseHandling;
        }

        public IEnumerator ContinueVideo()
        {
            yield return new WaitForSeconds(11.1f);
            _videoPlayer.Play();
            _isPlaying = true;
            _gameplayInit = false;
        }

        private void ResumeVideo()
        {
            if (_isPlaying || _gameplayInit)
            {
                return;
            }

            _videoPlayer.Play();
            _isPlaying = true;
        }

        public void EndVideo()
        {
            if (!_isPlaying)
            {
                return;
            }

            _videoPlayer.Stop();
            _isPlaying = false;
        }

        private void StartVideo()
        {
            StartCoroutine(PlayIntroAndHold());
        }

        private IEnumerator PlayIntroAndHold()
        {
            _videoPlayer.Play();
            _isPlaying = true;
            core.utilities.AudioHelper.LaunchTheme("Radar_Appear", false, 1f);

            yield return new WaitForSeconds(2.5f);

            // PauseVideo returns early while _gameplayInit is set, so the pause must come before
            // the flag is set. The video then stays held until ContinueVideo resumes it, 13.6
            // seconds after the song start.
            PauseVideo();
            _gameplayInit = true;
            StartCoroutine(ContinueVideo());
        }

        /// <summary>
        /// Game over also ends the intro hold: its scheduled resume is cancelled and the video
        /// paused.
        /// </summary>
        private void PauseVideoOnGameOver()
        {
            // Clearing the flag before calling PauseVideo matters, because PauseVideo ignores
            // calls while the hold flag is set.
            StopAllCoroutines();
            _gameplayInit = false;
            PauseVideo();
        }

        private void PauseVideo()
        {
            if (_videoPlayer == null || _gameplayInit)
            {
                return;
            }

            _videoPlayer.Pause();
            _isPlaying = false;
        }

        public void PauseHandling(bool paused)
        {
            if (paused)
            {
                PauseVideo();
            }
            else
            {
                ResumeVideo();
            }
        }
    }
}
