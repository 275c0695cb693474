// Stand-in for Unity's Object.Instantiate: copies a GameObject tree and its components' serialized fields, remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The copy: every component is made with its parameterless constructor (field initialisers run), then gets the
    /// serialized fields of the original (public or [SerializeField], not [NonSerialized], not readonly; for the stand-in's
    /// own components every field that is not [NonSerialized], private and readonly ones too). References to objects
    /// inside the copied tree point to their copies; arrays, List&lt;T&gt; and [Serializable] classes are copied deeply;
    /// UnityEvents start with no listeners.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly _engineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> _fieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            bool fromPrefab = sourceGo._scene == Runtime.PrefabScene;
            GameObject copy;
            Runtime.DeferDepth++;
            bool wasDeferred = Runtime.DeferDepth > 1;
            var created = new List<Component>();
            try
            {
                copy = CopyTree(sourceGo, null, map, created);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                }
            }
            finally
            {
                Runtime.DeferDepth--;
            }
            copy.name = sourceGo.name + "(Clone)";
            // The root of a copy made from the prefab scene is set active even if the prefab root
            // is inactive, unlike Unity, where the copy keeps the prefab's inactive state.
            if (fromPrefab) copy._activeSelf = true;

            // Place it: in the active scene (or under the parent), at the requested pose.
            SceneData scene = Runtime.TargetSceneForNewObjects();
            copy._scene.Roots.Remove(copy);
            Runtime.SetSceneOfSubtree(copy, parent != null ? parent._gameObject._scene : scene);
            Transform t = copy._transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    Transform st = sourceGo._transform;
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            else
            {
                copy._scene.Roots.Add(copy);
                if (position.HasValue)
                {
                    t._localPosition = position.Value;
                    t._localRotation = rotation.Value;
                }
            }

            if (!wasDeferred)
            {
                Runtime.Unbirth(copy);
                Runtime.Activate(copy);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> created)
        {
            bool rect = src._transform is RectTransform;
            var go = new GameObject(src.name, rect ? new[] { typeof(RectTransform) } : null);
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            map[src] = go;
            map[src._transform] = go._transform;
            CopyTransform(src._transform, go._transform);
            if (parent != null)
            {
                go._scene.Roots.Remove(go);
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component nc = Runtime.Construct(c.GetType(), go);
                go._components.Add(nc);
                created.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                map[c] = nc;
            }
            foreach (Transform child in src._transform._children)
            {
                CopyTree(child._gameObject, go._transform, map, created);
            }
            return go;
        }

        private static void CopyTransform(Transform src, Transform dst)
        {
            dst._localPosition = src._localPosition;
            dst._localRotation = src._localRotation;
            dst._localScale = src._localScale;
            if (src is RectTransform rs && dst is RectTransform rd)
            {
                rd._anchorMin = rs._anchorMin;
                rd._anchorMax = rs._anchorMax;
                rd._sizeDelta = rs._sizeDelta;
                rd._pivot = rs._pivot;
            }
        }

        private static List<FieldInfo> FieldsOf(Type type)
        {
            if (_fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                bool ownType = t.Assembly == _engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!ownType && (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            _fieldCache[type] = list;
            return list;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
            if (depth > 10) return null;
            if (value is Array array)
            {
                Type element = array.GetType().GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                return copy;
            }
            if (IsList(value.GetType()))
            {
                Type element = value.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsValueType && vt.Assembly == _engineAssembly) return value;
            object result = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
            foreach (FieldInfo f in JsonUtility.SerializedFields(vt, null))
            {
                if (!IsSerializable(f.FieldType)) continue;
                f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            }
            return result;
        }
    }
}
