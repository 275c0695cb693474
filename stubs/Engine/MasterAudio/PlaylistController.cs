// Stand-in for Master Audio's DarkTonic.MasterAudio.PlaylistController and MusicSetting: a headless version for the
// game's scripts. A playlist of clips (set by the scene setup) plays in order on the object's two AudioSources
// (added if missing), alternating between them; SongChanged is raised when a song starts and SongEnded when it
// plays to its end. No crossfades.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>One playlist entry as reported to song events.</summary>
    public class MusicSetting
    {
        public string songName;
        public AudioClip clip;
    }

    /// <summary>Plays a playlist of music clips on two AudioSources.</summary>
    public class PlaylistController : MonoBehaviour
    {
        public delegate void SongChangedEventHandler(string newSongName, MusicSetting song);

        public delegate void SongEndedEventHandler(string songName, MusicSetting song);

        private static List<PlaylistController> _instances;
        private AudioSource[] _sources;
        private int _plays = -1;
        private int _songIndex;
        private MusicSetting _current;

        static PlaylistController()
        {
            StandIn.Engine.Resetting += () => _instances = null;
        }

        /// <summary>Host API for scene setups: the songs of the playlist, played in order.</summary>
        public List<AudioClip> Songs = new List<AudioClip>();

        /// <summary>Host API for scene setups: whether the playlist starts with its first song in Start.</summary>
        public bool StartPlaylistOnAwake = true;

        public event SongChangedEventHandler SongChanged;

        public event SongEndedEventHandler SongEnded;

        public static List<PlaylistController> Instances
        {
            get
            {
                _instances ??= new List<PlaylistController>(FindObjectsOfType<PlaylistController>());
                _instances.RemoveAll(p => p == null);
                return _instances;
            }
            set => _instances = value;
        }

        public AudioClip CurrentPlaylistClip => _current?.clip;

        public AudioSource ActiveAudioSource => _sources[_plays < 0 ? 0 : _plays % 2];

        public AudioSource CurrentPlaylistSource => ActiveAudioSource;

        public bool IsCrossFading => false;

        private void Awake()
        {
            var sources = new List<AudioSource>(GetComponents<AudioSource>());
            while (sources.Count < 2)
            {
                sources.Add(gameObject.AddComponent<AudioSource>());
            }
            _sources = new[] { sources[0], sources[1] };
            if (_instances != null && !_instances.Contains(this))
            {
                _instances.Add(this);
            }
        }

        private void Start()
        {
            if (StartPlaylistOnAwake && Songs.Count > 0)
            {
                PlaySong(0);
            }
        }

        private void OnDestroy()
        {
            _instances?.Remove(this);
        }

        public void MutePlaylist()
        {
            foreach (var s in _sources)
            {
                s.mute = true;
            }
        }

        public void UnmutePlaylist()
        {
            foreach (var s in _sources)
            {
                s.mute = false;
            }
        }

        public void StopPlaylist(bool onlyFadingClip = false)
        {
            if (onlyFadingClip)
            {
                return; // no crossfade, so there is never a fading clip
            }
            foreach (var s in _sources)
            {
                s.Stop();
            }
            _current = null;
        }

        private void PlaySong(int songIndex)
        {
            _plays++;
            _songIndex = songIndex;
            var clip = Songs[songIndex];
            _current = new MusicSetting { songName = clip.name, clip = clip };
            var source = ActiveAudioSource;
            source.clip = clip;
            source.time = 0f;
            source.Play();
            SongChanged?.Invoke(clip.name, _current);
        }

        private void Update()
        {
            if (_current == null || ActiveAudioSource.isPlaying)
            {
                return;
            }
            var ended = _current;
            _current = null;
            SongEnded?.Invoke(ended.songName, ended);
            if (_songIndex + 1 < Songs.Count)
            {
                PlaySong(_songIndex + 1);
            }
        }
    }
}
