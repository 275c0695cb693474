// Stand-in for Unity's UnityEngine.GameObject (components, activation, tags, layers, Find): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal Transform _transform;
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;
        private string _name;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            _name = name ?? "";
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            }
            _transform = (Transform)Runtime.Construct(rect ? typeof(RectTransform) : typeof(Transform), this);
            _components.Add(_transform);
            _scene = Runtime.TargetSceneForNewObjects();
            _scene.Roots.Add(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (typeof(Transform).IsAssignableFrom(t)) continue;
                    AddComponent(t);
                }
            }
        }

        internal override string GetNameInternal() => _name;
        internal override void SetNameInternal(string value) => _name = value ?? "";

        public GameObject gameObject => this;
        public Transform transform => _transform;

        public string tag
        {
            get => _tag;
            // Any string is accepted here, and null or empty becomes Untagged, unlike Unity, which
            // throws for a tag that is not defined in the project.
            set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _scene == null || !_scene.Live) return false;
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Runtime.Activate(this);
            else if (was && !now) Runtime.Deactivate(this);
        }

        public bool CompareTag(string tag) => _tag == tag;

        // ----- components -----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Runtime.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                T found = go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    if (c is T t) list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) continue;
                T found = t._gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ----- messages -----

        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in Runtime.Subtree(this))
            {
                if (!go.activeInHierarchy) continue;
                if (Runtime.SendMessageToObject(go, methodName, parameter)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        // ----- find -----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Runtime.AllSceneObjects())
                {
                    if (go._name == name && go.activeInHierarchy) return go;
                }
                return null;
            }
            bool rootOnly = name[0] == '/';
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in Runtime.AllSceneObjects())
            {
                if (go._name != first) continue;
                if (rootOnly && go._transform._parent != null) continue;
                Transform found = rest == null ? go._transform : go._transform.Find(rest);
                if (found != null && found._gameObject.activeInHierarchy) return found._gameObject;
            }
            return null;
        }
    }
}
