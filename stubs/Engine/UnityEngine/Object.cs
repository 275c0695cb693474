// Stand-in for Unity's UnityEngine.Object (identity, null semantics, Instantiate, Destroy, Find): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int _nextInstanceId;

        /// <summary>
        /// Instance IDs here count up from 1 in creation order and restart at Reset, unlike Unity,
        /// where objects made at run time get negative IDs.
        /// </summary>
        internal int _instanceId = ++_nextInstanceId;
        internal bool _destroyed;
        private string _name = "";

        public string name
        {
            get => GetNameInternal();
            set => SetNameInternal(value);
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetNameInternal() => _name;
        internal virtual void SetNameInternal(string value) => _name = value ?? "";

        public int GetInstanceID() => _instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other)
        {
            if (other is null) return !IsAlive(this);
            if (other is Object o) return this == o;
            return false;
        }

        public override int GetHashCode() => _instanceId;

        internal static bool IsAlive(Object o) => !(o is null) && !o._destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        /// <summary>Copy made by Instantiate of a plain asset (not a GameObject or Component).</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._instanceId = ++_nextInstanceId;
            copy._destroyed = false;
            return copy;
        }

        internal static void ResetIds() => _nextInstanceId = 0;

        // ----- Instantiate -----

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // ----- Destroy -----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f) Runtime.TimedDestroys.Add(new Runtime.TimedDestroy(obj, Time.TimeDouble + t));
            else if (!Runtime.PendingDestroys.Contains(obj)) Runtime.PendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsAlive(go)) return;
            // For a child object, this stub moves its whole root hierarchy into the
            // DontDestroyOnLoad scene, unlike Unity, which applies DontDestroyOnLoad only to root
            // objects and warns for the others.
            Transform root = go.transform.root;
            if (root.gameObject._scene == Runtime.PrefabScene) return;
            Runtime.MoveRootToScene(root.gameObject, Runtime.DontDestroyScene);
        }

        // ----- Find -----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in Runtime.FindObjects(type, includeInactive, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (Object o in Runtime.FindObjects(typeof(T), includeInactive, false)) result.Add((T)o);
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable is sent to the new instance in this stub, unlike Unity, which
            // calls both when CreateInstance makes a ScriptableObject.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
