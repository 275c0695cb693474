// Stand-in for Unity's Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke): a headless version for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle state kept by the engine.
        internal bool _awoken;
        internal bool _enabledSent;
        internal bool _started;
        internal bool _unborn;

        public Component()
        {
            _gameObject = Runtime.ConstructingFor;
        }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal override string GetNameInternal() => _gameObject != null ? _gameObject.name : base.GetNameInternal();

        internal override void SetNameInternal(string value)
        {
            if (_gameObject != null) _gameObject.name = value;
            else base.SetNameInternal(value);
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public Component GetComponent(string type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => _gameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);
        public void BroadcastMessage(string methodName) => _gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => _gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) =>
            _gameObject.BroadcastMessage(methodName, parameter, options);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, options);

        // Engine hooks for components of the stand-in itself (MonoBehaviour turns them into script messages).
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Runtime.EnableComponent(this);
                else Runtime.DisableComponent(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && !_unborn && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour()
        {
            if (_gameObject != null) Runtime.Behaviours.Add(this);
        }

        internal override void EngineAwake() => Runtime.CallMessage(this, "Awake");
        internal override void EngineEnable() => Runtime.CallMessage(this, "OnEnable");
        internal override void EngineDisable() => Runtime.CallMessage(this, "OnDisable");
        internal override void EngineDestroy() => Runtime.CallMessage(this, "OnDestroy");

        // ----- coroutines -----

        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Runtime.FindMethod(GetType(), methodName, true);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator routine;
            try
            {
                routine = m.Invoke(this, args) as IEnumerator;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            if (routine == null) return null;
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, c => ReferenceEquals(c._root, routine));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) CoroutineRunner.Stop(this, c => ReferenceEquals(c, routine));
        }

        public void StopCoroutine(string methodName) => CoroutineRunner.Stop(this, c => c._methodName == methodName);

        public void StopAllCoroutines() => CoroutineRunner.Stop(this, c => true);

        // ----- Invoke -----

        public void Invoke(string methodName, float time) => Runtime.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Runtime.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Runtime.CancelInvokes(this, methodName);

        public bool IsInvoking() => Runtime.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Runtime.IsInvoking(this, methodName);
    }
}
