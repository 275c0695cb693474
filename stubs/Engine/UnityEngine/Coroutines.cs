// Stand-in for Unity's coroutines and yield instructions (WaitForSeconds, WaitUntil, AsyncOperation, ...): a headless version for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double _until = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0) _until = Time.UnscaledTimeDouble + waitTime;
                bool wait = Time.UnscaledTimeDouble + 1e-6 < _until;
                if (!wait) _until = -1;
                return wait;
            }
        }

        public override void Reset() => _until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone => _isDone;

        /// <summary>
        /// A handler added after Complete has run is never called in this stub, unlike Unity, which
        /// calls it at once when the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (_isDone) return;
            _isDone = true;
            try
            {
                completed?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            Fixed,
            Async,
            Coroutine
        }

        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal WaitKind _kind;
        internal int _frame;
        internal double _until;
        internal AsyncOperation _operation;
        internal Coroutine _awaited;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    /// <summary>Runs coroutines in the frame loop.</summary>
    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        public static void Reset() => _running.Clear();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Object.IsAlive(owner) || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner is null ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
            co._stack.Push(routine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in _running.ToArray())
            {
                if (!co._done && ReferenceEquals(co._owner, owner) && match(co)) Finish(co, false);
            }
        }

        public static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        private static void Finish(Coroutine co, bool resumeWaiters)
        {
            if (co._done) return;
            co._done = true;
            co._stack.Clear();
            Coroutine[] waiters = co._waiters.ToArray();
            co._waiters.Clear();
            if (!resumeWaiters) return;
            foreach (Coroutine w in waiters)
            {
                if (!w._done && w._kind == Coroutine.WaitKind.Coroutine && ReferenceEquals(w._awaited, co)) Advance(w);
            }
        }

        private static void Advance(Coroutine co)
        {
            co._kind = Coroutine.WaitKind.None;
            co._awaited = null;
            co._operation = null;
            while (!co._done)
            {
                if (co._stack.Count == 0)
                {
                    Finish(co, true);
                    return;
                }
                IEnumerator top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co._owner);
                    Finish(co, true);
                    return;
                }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        co._kind = Coroutine.WaitKind.NextFrame;
                        co._frame = Time.frameCount + 1;
                        return;
                    case WaitForSeconds w:
                        co._kind = Coroutine.WaitKind.Seconds;
                        co._until = Time.TimeDouble + w._seconds;
                        co._frame = Time.frameCount + 1;
                        return;
                    case WaitForEndOfFrame _:
                        co._kind = Coroutine.WaitKind.EndOfFrame;
                        co._frame = Runtime.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        co._kind = Coroutine.WaitKind.Fixed;
                        return;
                    case AsyncOperation op:
                        co._kind = Coroutine.WaitKind.Async;
                        co._operation = op;
                        co._frame = Time.frameCount + 1;
                        return;
                    case Coroutine other:
                        if (other._done) continue;
                        co._kind = Coroutine.WaitKind.Coroutine;
                        co._awaited = other;
                        other._waiters.Add(co);
                        return;
                    case IEnumerator nested:
                        co._stack.Push(nested);
                        continue;
                    default:
                        co._kind = Coroutine.WaitKind.NextFrame;
                        co._frame = Time.frameCount + 1;
                        return;
                }
            }
        }

        private static bool OwnerGone(Coroutine co)
        {
            if (Object.IsAlive(co._owner) && co._owner._gameObject.activeInHierarchy) return false;
            Finish(co, false);
            return true;
        }

        public static void ResumeFrame()
        {
            int frame = Time.frameCount;
            double now = Time.TimeDouble + 1e-6;
            foreach (Coroutine co in _running.ToArray())
            {
                if (co._done) continue;
                bool ready;
                switch (co._kind)
                {
                    case Coroutine.WaitKind.NextFrame:
                        ready = frame >= co._frame;
                        break;
                    case Coroutine.WaitKind.Seconds:
                        ready = frame >= co._frame && now >= co._until;
                        break;
                    case Coroutine.WaitKind.Async:
                        ready = frame >= co._frame && co._operation.isDone;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready && !OwnerGone(co)) Advance(co);
            }
        }

        public static void ResumeEndOfFrame()
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in _running.ToArray())
            {
                if (!co._done && co._kind == Coroutine.WaitKind.EndOfFrame && frame >= co._frame && !OwnerGone(co)) Advance(co);
            }
        }

        public static void ResumeFixed()
        {
            foreach (Coroutine co in _running.ToArray())
            {
                if (!co._done && co._kind == Coroutine.WaitKind.Fixed && !OwnerGone(co)) Advance(co);
            }
        }

        public static void Compact() => _running.RemoveAll(c => c._done);
    }
}
