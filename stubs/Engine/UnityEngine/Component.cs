// Stand-in for Unity's Component, Behaviour and MonoBehaviour (messages, coroutines, Invoke): a headless version for the game's scripts.
using System.Collections;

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

        internal override string GetNameInternal() => _gameObject != null ? _gameObject.name : base.GetNameInternal();

        internal override void SetNameInternal(string value)
        {
            if (_gameObject != null) _gameObject.name = value;
            else base.SetNameInternal(value);
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public void BroadcastMessage(string methodName, object parameter) => _gameObject.BroadcastMessage(methodName, parameter);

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

        public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, c => ReferenceEquals(c._root, routine));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) CoroutineRunner.Stop(this, c => ReferenceEquals(c, routine));
        }

        public void StopCoroutine(string methodName) => CoroutineRunner.Stop(this, c => c._methodName == methodName);

        public void StopAllCoroutines() => CoroutineRunner.StopAll(this);

        // ----- Invoke -----

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke(string methodName) => Runtime.CancelInvokes(this, methodName);
    }
}
