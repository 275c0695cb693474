// Stand-in for Unity's built-in components (Camera, renderers, Animator, AudioSource, AudioListener, Canvas): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private Camera() { }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Runtime.AllSceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go._components)
                    {
                        if (c is Camera cam && cam.enabled && !cam._destroyed) return cam;
                    }
                }
                return null;
            }
        }

        private Vector2 HalfExtentsAt()
        {
            return new Vector2(orthographicSize * aspect, orthographicSize);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Every camera is treated as orthographic in this stub, while Unity uses a perspective
            // projection for perspective cameras.
            Vector2 half = HalfExtentsAt();
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            var local = new Vector3(nx * half.x, ny * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector2 half = HalfExtentsAt();
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / half.x + 1f) * 0.5f * Screen.width, (local.y / half.y + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _material;
        [NonSerialized] private bool _materialIsInstance;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public Material sharedMaterial
        {
            get => _material;
            set
            {
                _material = value;
                _materialIsInstance = false;
            }
        }

        /// <summary>Like Unity, the first read makes the renderer's own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (_material != null && !_materialIsInstance)
                {
                    _material = new Material(_material) { name = _material.name + " (Instance)" };
                    _materialIsInstance = true;
                }
                return _material;
            }
            set
            {
                _material = value;
                _materialIsInstance = true;
            }
        }

        public int sortingOrder { get; set; }

        /// <summary>A unit square around the transform, scaled by its lossy scale.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private SpriteRenderer() { }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
        private MeshRenderer() { }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();

        protected SkinnedMeshRenderer() { }

        public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;

    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        private LineRenderer() { }

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetVertexCount(int count) => positionCount = count;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public sealed class Animator : Behaviour
    {
        private static readonly List<Animator> _running = new List<Animator>();
        private readonly Dictionary<string, List<KeyValuePair<float, string>>> _events = new Dictionary<string, List<KeyValuePair<float, string>>>();
        private string _state = "";
        private float _stateTime;
        private int _nextEvent;

        private Animator() { }

        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>The state last given to Play.</summary>
        public string CurrentStateName => _state;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        /// <summary>
        /// The layer and normalizedTime arguments are ignored in this stub, and the state always
        /// starts from time zero, unlike Unity, which starts it at the given normalized time on
        /// that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName ?? "";
            _stateTime = 0f;
            _nextEvent = 0;
            if (_events.ContainsKey(_state) && !_running.Contains(this)) _running.Add(this);
        }

        /// <summary>
        /// This does nothing in this stub, while Unity's call ends the animator's playback mode.
        /// </summary>
        public void StopPlayback() { }

        /// <summary>
        /// Stands in for an animation event of a state's clip, which Unity keeps in the controller asset: the setups
        /// give them as the editor would. The method is sent to the animator's object when the state's time passes.
        /// </summary>
        public void AddEvent(string stateName, float time, string functionName)
        {
            if (!_events.TryGetValue(stateName, out List<KeyValuePair<float, string>> events))
            {
                events = new List<KeyValuePair<float, string>>();
                _events[stateName] = events;
            }
            events.Add(new KeyValuePair<float, string>(time, functionName));
            events.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        internal static void ResetAll() => _running.Clear();

        /// <summary>After Update: the playing states' time advances with the scaled clock, and the events it passes run.</summary>
        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animator a in _running.ToArray())
            {
                if (!IsAlive(a) || !a._events.TryGetValue(a._state, out List<KeyValuePair<float, string>> events) || a._nextEvent >= events.Count)
                {
                    _running.Remove(a);
                    continue;
                }
                if (!a.isActiveAndEnabled) continue;
                a._stateTime += deltaTime * a.speed;
                while (a._nextEvent < events.Count && events[a._nextEvent].Key <= a._stateTime && IsAlive(a))
                {
                    Runtime.SendMessageToObject(a._gameObject, events[a._nextEvent++].Value, null);
                }
            }
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public enum FFTWindow
    {
        Rectangular = 0,
        Triangle = 1,
        Hamming = 2,
        Hanning = 3,
        Blackman = 4,
        BlackmanHarris = 5
    }

    public sealed class AudioListener : AudioBehaviour
    {
        private AudioListener() { }

        /// <summary>No sound is made here, so the spectrum is silent.</summary>
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);

    }

    public sealed class AudioSource : AudioBehaviour
    {
        private static readonly List<AudioSource> _playing = new List<AudioSource>();

        [NonSerialized] private bool _isPlaying;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _time;

        private AudioSource() { }

        public AudioClip clip { get; set; }
        /// <summary>
        /// The value is stored as given in this stub, while Unity clamps volume to the range 0 to
        /// 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }

        public bool isPlaying => _isPlaying && !_paused;

        public float time
        {
            get => _time;
            set => _time = Math.Max(0f, value);
        }

        public int timeSamples
        {
            get => clip == null ? 0 : (int)(_time * clip.frequency);
            set => _time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency;
        }

        internal static void ResetAll() => _playing.Clear();

        /// <summary>Playing time advances with the scaled clock; a clip ends after its length.</summary>
        internal static void AdvanceAll(float deltaTime)
        {
            foreach (AudioSource s in _playing.ToArray())
            {
                if (!IsAlive(s))
                {
                    _playing.Remove(s);
                    continue;
                }
                if (!s._isPlaying || s._paused) continue;
                float length = s.clip != null ? s.clip.length : 0f;
                s._time += deltaTime * Math.Abs(s.pitch);
                if (s._time >= length) s.StopInternal();
            }
        }

        internal override void EngineEnable()
        {
            if (clip != null) Play();
        }

        internal override void EngineDisable() => StopInternal();

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _time = _paused ? _time : 0f;
            _paused = false;
            _isPlaying = true;
            if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void Stop() => StopInternal();

        private void StopInternal()
        {
            _isPlaying = false;
            _paused = false;
            _time = 0f;
            _playing.Remove(this);
        }

        public void Pause()
        {
            if (_isPlaying) _paused = true;
        }

    }

    public sealed class Canvas : Behaviour
    {
        private Canvas() { }

        /// <summary>
        /// This does nothing in this stub, while Unity rebuilds the layout and geometry of its
        /// canvases.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}
