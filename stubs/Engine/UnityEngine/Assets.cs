// Stand-in for Unity's asset types (Material, Shader, Texture, Sprite, AudioClip, ...) and Resources: blank named placeholders for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        internal static void Reset() => _byName.Clear();

        /// <summary>
        /// Any name gives a shader in this stub, made and cached on first request, unlike Unity,
        /// which returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!_byName.TryGetValue(name, out Shader s))
            {
                s = new Shader { name = name };
                _byName[name] = s;
            }
            return s;
        }

        /// <summary>A stable id per property name (FNV-1a hash of the name).</summary>
        public static int PropertyToID(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                {
                    h ^= c;
                    h *= 16777619;
                }
                return (int)h;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<int, object> _properties = new Dictionary<int, object>();
        private static readonly int _colorId = Shader.PropertyToID("_Color");

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<int, object>(source._properties);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor(_colorId);
            set => SetColor(_colorId, value);
        }

        internal override Object CloneAsset() => new Material(this);

        private T Get<T>(int id, T fallback) => _properties.TryGetValue(id, out object v) && v is T t ? t : fallback;

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _properties[nameID] = value;
        public Color GetColor(int nameID) => Get(nameID, Color.white);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _properties[nameID] = value;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) => _properties[nameID] = (float)value;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => _properties[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => _properties[nameID] = value;
    }

    public class Texture : Object
    {
        protected Texture() { }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are ignored in this stub, unlike Unity, where the new texture takes
        /// that size.
        /// </summary>
        public Texture2D(int width, int height) { }

        internal Texture2D() { }
    }

    public class RenderTexture : Texture
    {
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Rect rect { get; private set; }
    }

    public sealed class AudioClip : Object
    {
        private int _samples;
        private int _frequency = 44100;

        internal AudioClip() { }

        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;
        public int samples => _samples;
        public int frequency => _frequency;

        /// <summary>
        /// The channels and stream arguments are ignored here, while Unity's clip keeps its channel
        /// count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
    }

    public sealed class Avatar : Object
    {
        internal Avatar() { }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>A blank placeholder of the type, named after the path (AudioClips last one second).</summary>
        internal static Object Load(string path, Type systemTypeInstance)
        {
            // Unlike Unity, which returns null when no asset exists at the path, any path yields a
            // placeholder here except for GameObject and component types.
            Type type = systemTypeInstance;
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type == typeof(AudioClip)) return AudioClip.Create(path, 44100, 1, 44100, false);
            if (type == typeof(GameObject)) return null;
            if (typeof(Component).IsAssignableFrom(type)) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = path;
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            T one = Load<T>(path);
            return one == null ? new T[0] : new[] { one };
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Runtime.FindObjects(typeof(T), true, true)) list.Add((T)o);
            return list.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded in this stub, and the returned operation is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }
}
