// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): a headless version for the game's scripts. No
// picture: a playing video's time advances on the simulated clock (unscaled, as video runs on its own clock) and at
// the clip's length loopPointReached is raised and the player stops.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    /// <summary>A video asset placeholder: a name and a length in seconds.</summary>
    public sealed class VideoClip : Object
    {
        public VideoClip()
        {
        }

        /// <summary>Host API for scene setups: a placeholder clip of the given length.</summary>
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Length in seconds (settable by scene setups).</summary>
        public double length { get; set; }
    }

    /// <summary>Plays a VideoClip: play, pause, stop, and the end-of-clip event.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> _playing = new List<VideoPlayer>();
        private double _time;

        static VideoPlayer()
        {
            StandIn.Engine.Resetting += _playing.Clear;
            StandIn.Engine.Updating += Tick;
        }

        public VideoClip clip { get; set; }

        public bool isPlaying { get; private set; }

        public event EventHandler loopPointReached;

        /// <summary>Plays the clip as soon as the player is enabled (Unity's playOnAwake, on by default).</summary>
        internal override void EngineEnable()
        {
            Play();
        }

        /// <summary>Nothing to load headless: the clip is ready at once.</summary>
        public void Prepare()
        {
        }

        public void Play()
        {
            if (clip == null || isPlaying)
            {
                return;
            }
            isPlaying = true;
            _playing.Add(this);
        }

        public void Pause()
        {
            isPlaying = false;
            _playing.Remove(this);
        }

        public void Stop()
        {
            Pause();
            _time = 0;
        }

        private static void Tick()
        {
            foreach (var player in _playing.ToArray())
            {
                if (player == null)
                {
                    _playing.Remove(player);
                    continue;
                }
                if (!player.isActiveAndEnabled)
                {
                    continue;
                }
                player._time += Time.unscaledDeltaTime;
                if (player._time >= player.clip.length)
                {
                    player.Stop();
                    player.loopPointReached?.Invoke(player);
                }
            }
        }
    }
}
