// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent and its generic form): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners are kept in order; Invoke calls a snapshot, and an exception in one listener is logged.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added with AddListener are kept; unlike Unity, there are no persistent
        /// calls set in the Inspector for Invoke to run or for RemoveAllListeners to keep.
        /// </summary>
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        private List<Delegate> Listeners => _listeners ??= new List<Delegate>();

        protected void AddDelegate(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        public void RemoveAllListeners() => Listeners.Clear();

        protected Delegate[] Snapshot() => Listeners.ToArray();

        protected static void Report(Exception e) => Debug.LogException(e);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                try
                {
                    ((UnityAction)d)();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                try
                {
                    ((UnityAction<T0>)d)(arg0);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }
    }
}
