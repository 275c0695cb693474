// Stand-in for Unity's player loop (object registry, message dispatch, lifecycle, frame order, destruction, scene swaps): a headless version for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>A loaded scene (or one of the engine's own holders: the DontDestroyOnLoad scene and the prefab holder).</summary>
    internal sealed class SceneData
    {
        private static int _nextHandle;

        public readonly int Handle = ++_nextHandle;
        public string Name;
        public int BuildIndex = -1;
        public bool Loaded;
        public bool IsPrefabHolder;
        public readonly List<GameObject> Roots = new List<GameObject>();

        public bool Live => Loaded && !IsPrefabHolder;
    }

    /// <summary>The engine's state and per-frame work; the host API in StandIn drives it.</summary>
    internal static class Runtime
    {
        internal readonly struct TimedDestroy
        {
            public readonly Object Target;
            public readonly double Due;

            public TimedDestroy(Object target, double due)
            {
                Target = target;
                Due = due;
            }
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
            public bool Cancelled;
        }

        internal sealed class LoadRequest
        {
            public int BuildIndex;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public string UnloadName;
        }

        // ----- registry -----
        public static readonly List<SceneData> Scenes = new List<SceneData>();
        public static SceneData ActiveScene;
        public static SceneData DontDestroyScene;
        public static SceneData PrefabScene;
        public static SceneData BuildingScene;
        public static List<StandIn.SceneSetup> BuildList = new List<StandIn.SceneSetup>();

        public static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        public static readonly List<Object> PendingDestroys = new List<Object>();
        public static readonly List<TimedDestroy> TimedDestroys = new List<TimedDestroy>();
        public static readonly List<LoadRequest> PendingLoads = new List<LoadRequest>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();

        // Components created while a scene's Build runs get no messages until it returns.
        public static int DeferDepth;
        private static readonly List<Component> _unborn = new List<Component>();

        [ThreadStatic] private static GameObject _constructingFor;
        public static GameObject ConstructingFor => _constructingFor;

        public static bool InEndOfFrame;
        public static bool QuitRequested;
        private static bool _quitMessageSent;

        static Runtime()
        {
            ResetScenes();
        }

        private static void ResetScenes()
        {
            Scenes.Clear();
            DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
            PrefabScene = new SceneData { Name = "Prefabs", BuildIndex = -1, Loaded = true, IsPrefabHolder = true };
            ActiveScene = new SceneData { Name = "", BuildIndex = -1, Loaded = true };
            Scenes.Add(ActiveScene);
            BuildingScene = null;
        }

        /// <summary>
        /// Ends the earlier boot as an application ends (its scene objects get OnDisable and OnDestroy, so what they
        /// added to static events is taken off), drops every object and clears all engine state.
        /// </summary>
        public static void Reset()
        {
            var roots = new List<GameObject>(DontDestroyScene.Roots);
            foreach (SceneData s in Scenes) roots.AddRange(s.Roots);
            foreach (GameObject root in roots) DestroyNow(root);
            foreach (GameObject go in EveryObject(true)) MarkDestroyedSilently(go);
            ResetScenes();
            Object.ResetIds();
            Behaviours.Clear();
            PendingDestroys.Clear();
            TimedDestroys.Clear();
            PendingLoads.Clear();
            _invokes.Clear();
            _unborn.Clear();
            DeferDepth = 0;
            InEndOfFrame = false;
            QuitRequested = false;
            _quitMessageSent = false;
            CoroutineRunner.Reset();
            Physics2D.Reset();
            AudioSource.ResetAll();
            Animator.ResetAll();
            Time.Reset();
            Input.Reset();
            Random.Reset();
            Screen.Reset();
            Cursor.Reset();
            Application.Reset();
            Shader.Reset();
            SceneManager.ResetEvents();
        }

        private static void MarkDestroyedSilently(GameObject go)
        {
            foreach (Component c in go._components) c._destroyed = true;
            go._destroyed = true;
        }

        public static SceneData TargetSceneForNewObjects() => BuildingScene ?? ActiveScene;

        // ----- construction -----

        public static Component Construct(Type type, GameObject owner)
        {
            GameObject previous = _constructingFor;
            _constructingFor = owner;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c._gameObject = owner;
                if (DeferDepth > 0)
                {
                    c._unborn = true;
                    _unborn.Add(c);
                }
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                _constructingFor = previous;
            }
        }

        public static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return go._transform;
            if (type == typeof(RectTransform))
            {
                if (go._transform is RectTransform existing) return existing;
                return ReplaceWithRectTransform(go);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by a RequireComponent is added here. Unity also adds
                // the second and third types it names.
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            }
            Component c = Construct(type, go);
            go._components.Add(c);
            if (!c._unborn && go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        private static RectTransform ReplaceWithRectTransform(GameObject go)
        {
            Transform old = go._transform;
            var rt = (RectTransform)Construct(typeof(RectTransform), go);
            rt._localPosition = old._localPosition;
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt._parent = old._parent;
            if (old._parent != null)
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = rt;
            }
            foreach (Transform child in old._children)
            {
                child._parent = rt;
                rt._children.Add(child);
            }
            old._children.Clear();
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
            old._destroyed = true;
            return rt;
        }

        // ----- scenes and hierarchy -----

        public static void MoveRootToScene(GameObject root, SceneData scene)
        {
            if (root._scene == scene) return;
            root._scene?.Roots.Remove(root);
            scene.Roots.Add(root);
            SetSceneOfSubtree(root, scene);
        }

        public static void SetSceneOfSubtree(GameObject go, SceneData scene)
        {
            foreach (GameObject o in Subtree(go)) o._scene = scene;
        }

        /// <summary>The object and its descendants, depth first (parent before children).</summary>
        public static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            AddSubtree(go, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go._transform._children) AddSubtree(child._gameObject, list);
        }

        /// <summary>Objects of the loaded scenes (then the DontDestroyOnLoad scene), hierarchy order.</summary>
        public static List<GameObject> AllSceneObjects() => EveryObject(false);

        private static List<GameObject> EveryObject(bool withPrefabs)
        {
            var list = new List<GameObject>();
            foreach (SceneData s in Scenes)
            {
                foreach (GameObject root in s.Roots) AddSubtree(root, list);
            }
            foreach (GameObject root in DontDestroyScene.Roots) AddSubtree(root, list);
            if (withPrefabs)
            {
                foreach (GameObject root in PrefabScene.Roots) AddSubtree(root, list);
            }
            return list;
        }

        /// <summary>Objects (GameObjects or components) of a type, in hierarchy order.</summary>
        public static IEnumerable<Object> FindObjects(Type type, bool includeInactive, bool withPrefabs)
        {
            bool wantsGameObject = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in EveryObject(withPrefabs))
            {
                if (go._destroyed) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (wantsGameObject) yield return go;
                foreach (Component c in go._components.ToArray())
                {
                    if (c._destroyed || !type.IsInstanceOfType(c)) continue;
                    yield return c;
                }
            }
        }

        // ----- lifecycle -----

        public static void Activate(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed || c._unborn || c._gameObject != go) continue;
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf) Activate(child._gameObject);
            }
        }

        public static void AwakeAndEnable(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                c.EngineAwake();
            }
            if (c._destroyed || c._gameObject == null || !c._gameObject.activeInHierarchy) return;
            if (c is Behaviour b && !b._enabled) return;
            if (!c._enabledSent)
            {
                c._enabledSent = true;
                c.EngineEnable();
            }
        }

        public static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._enabledSent)
                {
                    c._enabledSent = false;
                    c.EngineDisable();
                }
                if (c is MonoBehaviour mb) CoroutineRunner.StopAll(mb);
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf) Deactivate(child._gameObject);
            }
        }

        public static void EnableComponent(Behaviour b)
        {
            if (b._unborn || b._destroyed || b._gameObject == null || !b._gameObject.activeInHierarchy) return;
            AwakeAndEnable(b);
        }

        public static void DisableComponent(Behaviour b)
        {
            if (!b._enabledSent) return;
            b._enabledSent = false;
            b.EngineDisable();
        }

        // ----- destruction -----

        public static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            SendDestroy(go);
            go._transform.DetachFromParentOrScene();
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed) continue;
                if (c is MonoBehaviour mb)
                {
                    CoroutineRunner.StopAll(mb);
                    CancelInvokes(mb, null);
                }
                if (c._awoken) c.EngineDestroy();
                c._destroyed = true;
            }
            foreach (Transform child in go._transform._children.ToArray()) SendDestroy(child._gameObject);
            go._destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                return;
            }
            if (c._enabledSent)
            {
                c._enabledSent = false;
                c.EngineDisable();
            }
            if (c is MonoBehaviour mb)
            {
                CoroutineRunner.StopAll(mb);
                CancelInvokes(mb, null);
            }
            if (c._awoken) c.EngineDestroy();
            c._destroyed = true;
            c._gameObject?._components.Remove(c);
        }

        private static void ProcessDestroys()
        {
            while (PendingDestroys.Count > 0)
            {
                Object[] batch = PendingDestroys.ToArray();
                PendingDestroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        private static void ProcessTimedDestroys()
        {
            if (TimedDestroys.Count == 0) return;
            double now = Time.TimeDouble;
            for (int i = 0; i < TimedDestroys.Count; i++)
            {
                if (TimedDestroys[i].Due <= now + 1e-6)
                {
                    Object.Destroy(TimedDestroys[i].Target);
                    TimedDestroys.RemoveAt(i);
                    i--;
                }
            }
        }

        // ----- messages -----

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methodCache =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>Finds an instance method by name on the type or its bases (any visibility), most derived first.</summary>
        public static MethodInfo FindMethod(Type type, string name, bool anyArity = false)
        {
            if (!_methodCache.TryGetValue(type, out var byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                _methodCache[type] = byName;
            }
            if (byName.TryGetValue(name, out MethodInfo found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
                    int n = m.GetParameters().Length;
                    if (n > 1) continue;
                    if (found == null || (found.GetParameters().Length == 0 && n == 1 && found.DeclaringType == m.DeclaringType)) found = m;
                }
                if (found != null) break;
            }
            byName[name] = found;
            return found;
        }

        public static bool HasMessage(MonoBehaviour mb, string name) => FindMethod(mb.GetType(), name) != null;

        /// <summary>Calls a script message; an exception is logged and the loop goes on.</summary>
        public static bool CallMessage(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            Invoke(mb, m, arg);
            return true;
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return;
                args = new[] { arg };
            }
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return;
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
                return;
            }
            if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator) && Object.IsAlive(mb) && mb._gameObject.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        public static bool SendMessageToObject(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Invoke(mb, m, value);
            }
            return received;
        }

        /// <summary>Sends a message with one argument to every script of an active object.</summary>
        public static void SendToScripts(GameObject go, string name, object arg)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed && !mb._unborn) CallMessage(mb, name, arg);
            }
        }

        // ----- Invoke -----

        public static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (FindMethod(owner.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.TimeDouble + Math.Max(0f, time), Repeat = repeat });
        }

        public static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Cancelled = true;
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        private static void RunInvokes()
        {
            if (_invokes.Count == 0) return;
            double now = Time.TimeDouble + 1e-6;
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                int guard = 0;
                while (!e.Cancelled && e.Due <= now && guard++ < 1000)
                {
                    if (!Object.IsAlive(e.Owner))
                    {
                        e.Cancelled = true;
                        break;
                    }
                    if (e.Repeat < 0f) e.Cancelled = true;
                    else e.Due += e.Repeat > 0f ? e.Repeat : Time.FrameTime;
                    CallMessage(e.Owner, e.Method);
                }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        // ----- scene loading -----

        public static void RequestLoad(int buildIndex, LoadSceneMode mode, AsyncOperation op)
        {
            PendingLoads.Add(new LoadRequest { BuildIndex = buildIndex, Mode = mode, Operation = op });
        }

        public static void RequestUnload(string name, AsyncOperation op)
        {
            PendingLoads.Add(new LoadRequest { BuildIndex = -1, UnloadName = name, Operation = op });
        }

        private static void ProcessLoads()
        {
            if (PendingLoads.Count == 0) return;
            foreach (LoadRequest req in PendingLoads.ToArray())
            {
                PendingLoads.Remove(req);
                if (req.UnloadName != null) UnloadNow(req);
                else LoadNow(req.BuildIndex, req.Mode, req.Operation);
            }
        }

        public static void LoadNow(int buildIndex, LoadSceneMode mode, AsyncOperation op)
        {
            StandIn.SceneSetup setup = BuildList[buildIndex];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Scenes.ToArray())
                {
                    foreach (GameObject root in old.Roots.ToArray()) DestroyNow(root);
                    old.Loaded = false;
                    Scenes.Remove(old);
                    if (old.BuildIndex >= 0) SceneManager.RaiseUnloaded(new Scene(old));
                }
            }
            var scene = new SceneData { Name = setup.Name, BuildIndex = buildIndex, Loaded = true };
            Scenes.Add(scene);
            if (mode == LoadSceneMode.Single) ActiveScene = scene;
            Console.Out.WriteLine("Loaded scene " + setup.Name);

            SceneData previousBuilding = BuildingScene;
            BuildingScene = scene;
            DeferDepth++;
            try
            {
                setup.Build?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                DeferDepth--;
                BuildingScene = previousBuilding;
            }
            if (DeferDepth == 0) BirthDeferred(scene);
            op?.Complete();
            SceneManager.RaiseLoaded(new Scene(scene), mode);
        }

        private static void BirthDeferred(SceneData scene)
        {
            Component[] born = _unborn.ToArray();
            _unborn.Clear();
            foreach (Component c in born) c._unborn = false;
            foreach (GameObject root in scene.Roots.ToArray()) Activate(root);
            foreach (Component c in born)
            {
                if (c._gameObject != null && c._gameObject._scene != scene) Activate(c._gameObject);
            }
        }

        /// <summary>Components of a finished Instantiate copy stop waiting for their messages.</summary>
        public static void Unbirth(GameObject root)
        {
            var set = new HashSet<GameObject>(Subtree(root));
            foreach (Component c in _unborn)
            {
                if (set.Contains(c._gameObject)) c._unborn = false;
            }
            _unborn.RemoveAll(c => !c._unborn);
        }

        private static void UnloadNow(LoadRequest req)
        {
            SceneData target = null;
            foreach (SceneData s in Scenes)
            {
                if (s.Name == req.UnloadName) target = s;
            }
            if (target == null || Scenes.Count < 2)
            {
                Debug.LogError("Unloading the scene " + req.UnloadName + " is not possible.");
                req.Operation?.Complete();
                return;
            }
            foreach (GameObject root in target.Roots.ToArray()) DestroyNow(root);
            target.Loaded = false;
            Scenes.Remove(target);
            if (ActiveScene == target) ActiveScene = Scenes[0];
            req.Operation?.Complete();
            SceneManager.RaiseUnloaded(new Scene(target));
        }

        // ----- the frame -----

        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            AudioSource.AdvanceAll(Time.deltaTime);

            // Fixed steps: FixedUpdate, then trigger messages, then WaitForFixedUpdate.
            int steps = Time.TakeFixedSteps();
            for (int i = 0; i < steps; i++)
            {
                Time.BeginFixedStep();
                foreach (MonoBehaviour mb in Behaviours.ToArray())
                {
                    // A script enabled this frame gets no FixedUpdate until its Start has run
                    // later in the same frame, whereas Unity calls Start before a script's first
                    // FixedUpdate.
                    if (mb._started && mb._enabledSent && !mb._destroyed && HasMessage(mb, "FixedUpdate")) CallMessage(mb, "FixedUpdate");
                }
                Physics2D.Step();
                CoroutineRunner.ResumeFixed();
                Time.EndFixedStep();
            }

            Input.UpdateMouseOver();

            // Start for every enabled script that hasn't started, before its first Update.
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb._started && mb._enabledSent && !mb._destroyed)
                {
                    mb._started = true;
                    CallMessage(mb, "Start");
                }
            }

            // The event system updates first (order -1000): the UI takes the touches before the game's scripts.
            StandIn.UserInterface.ProcessTouch();
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb._started && mb._enabledSent && !mb._destroyed && HasMessage(mb, "Update")) CallMessage(mb, "Update");
            }

            StandIn.Engine.RaiseUpdating();
            CoroutineRunner.ResumeFrame();
            RunInvokes();
            ProcessTimedDestroys();
            Animator.AdvanceAll(Time.deltaTime);

            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb._started && mb._enabledSent && !mb._destroyed && HasMessage(mb, "LateUpdate")) CallMessage(mb, "LateUpdate");
            }

            InEndOfFrame = true;
            CoroutineRunner.ResumeEndOfFrame();
            InEndOfFrame = false;
            // Destroyed objects are removed only after the WaitForEndOfFrame coroutines have
            // resumed, so those coroutines still see them alive. Unity finishes destruction after
            // the Update loop and before rendering, so it comes ahead of end-of-frame coroutines.
            ProcessDestroys();
            ProcessLoads();

            if (QuitRequested && !_quitMessageSent)
            {
                _quitMessageSent = true;
                foreach (MonoBehaviour mb in Behaviours.ToArray())
                {
                    if (!mb._destroyed && mb._awoken) CallMessage(mb, "OnApplicationQuit");
                }
            }

            Behaviours.RemoveAll(mb => mb._destroyed);
            CoroutineRunner.Compact();
        }
    }
}
