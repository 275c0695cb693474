// Stand-in for Koreographer's SonicBloom.Koreo.Players (SimpleMusicPlayer, AudioVisor): a headless version for the
// game's scripts. The player's song time advances on the simulated clock (scaled Time.deltaTime, so timeScale 0
// holds it) and stops at the end of the Koreography's source clip; an AudioSource on the same object, if any,
// is given the clip and follows Play / Pause / Stop.
using UnityEngine;

namespace SonicBloom.Koreo.Players
{
    /// <summary>Plays one Koreography's song and reports its sample time to the Koreographer.</summary>
    public class SimpleMusicPlayer : MonoBehaviour, IKoreographedPlayer
    {
        private Koreography _koreo;
        private AudioSource _audio;
        private double _sampleTime;
        private bool _playing;

        public bool IsPlaying => _playing;

        private string ClipName => _koreo != null && _koreo.SourceClip != null ? _koreo.SourceClip.name : string.Empty;

        private int TotalSamples => _koreo != null && _koreo.SourceClip != null ? _koreo.SourceClip.samples : 0;

        public void LoadSong(Koreography koreo, int startSampleTime = 0, bool autoPlay = true)
        {
            Stop();
            var koreographer = Koreographer.Instance;
            if (koreographer != null)
            {
                if (_koreo != null && _koreo != koreo)
                {
                    koreographer.UnloadKoreography(_koreo);
                }
                koreographer.LoadKoreography(koreo);
            }
            _koreo = koreo;
            _sampleTime = startSampleTime;
            _audio = GetComponent<AudioSource>();
            if (_audio != null)
            {
                _audio.clip = koreo.SourceClip;
                _audio.time = koreo.SampleRate > 0 ? startSampleTime / (float)koreo.SampleRate : 0f;
            }
            if (autoPlay)
            {
                Play();
            }
        }

        public void Play()
        {
            if (_koreo == null || _playing)
            {
                return;
            }
            _playing = true;
            if (_audio != null)
            {
                _audio.Play();
            }
            if (Koreographer.Instance != null)
            {
                Koreographer.Instance.musicPlaybackController = this;
            }
        }

        public void Pause()
        {
            _playing = false;
            if (_audio != null)
            {
                _audio.Pause();
            }
        }

        public void Stop()
        {
            _playing = false;
            _sampleTime = 0;
            if (_audio != null)
            {
                _audio.Stop();
            }
        }

        private void Update()
        {
            if (!_playing)
            {
                return;
            }
            _sampleTime += Time.deltaTime * GetPitch(ClipName) * _koreo.SampleRate;
            if (_sampleTime >= TotalSamples)
            {
                // The song has played to its end: it stops and rewinds, as an AudioSource does.
                Stop();
            }
        }

        public int GetSampleTimeForClip(string clipName) => clipName == ClipName ? (int)_sampleTime : 0;

        public int GetTotalSampleTimeForClip(string clipName) => clipName == ClipName ? TotalSamples : 0;

        public bool GetIsPlaying(string clipName) => _playing && clipName == ClipName;

        public float GetPitch(string clipName) => _audio != null ? _audio.pitch : 1f;

        public string GetCurrentClipName() => ClipName;
    }

    /// <summary>Follows an AudioSource's playing time in samples, as of its last Update or resync.</summary>
    public class AudioVisor
    {
        private readonly AudioSource _source;
        private int _samples;

        public AudioVisor(AudioSource audioSrc, Koreographer koreographerCom = null)
        {
            _source = audioSrc;
            ResyncTimings();
        }

        public int GetCurrentTimeInSamples() => _samples;

        public void ResyncTimings()
        {
            _samples = _source != null ? _source.timeSamples : 0;
        }

        public void Update() => ResyncTimings();
    }
}
