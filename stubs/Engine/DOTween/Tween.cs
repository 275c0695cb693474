// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence, DG.Tweening.Core.TweenerCore): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has no public members, while DOTween's Tween has public fields such as id and
    /// timeScale.
    /// </summary>
    public abstract class Tween
    {
        internal object _target;
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType = LoopType.Restart;
        internal Ease _ease = Ease.OutQuad;
        internal bool _independentUpdate;
        internal TweenCallback _onComplete;
        internal TweenCallback _onStepComplete;
        internal bool _active = true;
        internal bool _playing = true;
        internal bool _started;
        internal bool _complete;
        internal bool _sequenced;
        internal int _createdFrame;
        internal float _position;
        internal int _completedLoops;
        internal int _version;

        internal Tween()
        {
            DOTween.Add(this);
        }

        internal float FullDuration => _duration * Math.Max(_loops, 1);

        internal float Elapsed => _completedLoops * _duration + _position;

        /// <summary>Reads the start values (or locks a sequence) when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to the state at a time inside the given loop.</summary>
        internal abstract void Apply(float loopTime, int completedLoops);

        /// <summary>Back to the start of the first loop, the target set to its start state; no callbacks.</summary>
        internal virtual void Rewind()
        {
            _position = 0f;
            _completedLoops = 0;
            _complete = false;
        }

        /// <summary>Moves the tween forward by dt, through loop ends, firing step and complete callbacks.</summary>
        internal void Advance(float dt)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            if (_complete || !_active)
            {
                return;
            }
            int version = _version;
            if (_loops < 0 && _duration <= 0f)
            {
                _loops = 1;
            }
            float pos = _position + dt;
            while (true)
            {
                if (pos < _duration)
                {
                    _position = pos;
                    Apply(pos, _completedLoops);
                    return;
                }
                _position = _duration;
                Apply(_duration, _completedLoops);
                if (version != _version || !_active)
                {
                    return;
                }
                pos -= _duration;
                _completedLoops++;
                _complete = _loops >= 0 && _completedLoops >= _loops;
                if (!_complete)
                {
                    _position = 0f;
                }
                DOTween.Invoke(_onStepComplete);
                if (version != _version || !_active)
                {
                    return;
                }
                if (_complete)
                {
                    DOTween.Invoke(_onComplete);
                    return;
                }
            }
        }

        internal void DoKill(bool complete)
        {
            if (!_active || _sequenced)
            {
                return;
            }
            if (complete && !_complete && _loops >= 0)
            {
                Advance(float.PositiveInfinity);
            }
            Deactivate();
        }

        internal virtual void Deactivate()
        {
            _active = false;
            _version++;
            DOTween.Remove(this);
        }
    }

    /// <summary>
    /// This stub offers only ChangeEndValue; DOTween's Tweener also has ChangeStartValue and
    /// ChangeValues.
    /// </summary>
    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false);

        internal abstract void ApplyValue(float factor);

        internal override void Apply(float loopTime, int completedLoops)
        {
            if (DOTween.IsDead(_target))
            {
                return;
            }
            float eased = _duration > 0f ? DOTween.Evaluate(_ease, loopTime / _duration) : 1f;
            ApplyValue(_loopType == LoopType.Incremental ? completedLoops + eased : eased);
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (_started)
            {
                Apply(0f, 0);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Time;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private int _appliedLoop;

        internal Sequence()
        {
            _ease = Ease.Linear;
        }

        /// <summary>Whether elements can still be added: alive and not yet started.</summary>
        internal bool Open => _active && !_started && !_sequenced;

        /// <summary>Whether a tween in it has a destroyed Unity object as its target.</summary>
        internal bool HasDeadTarget => _items.Exists(i => i.Tween != null &&
            (DOTween.IsDead(i.Tween._target) || i.Tween is Sequence s && s.HasDeadTarget));

        internal void AddTween(Tween t)
        {
            if (t == null || !t._active || t._sequenced || t == this)
            {
                return;
            }
            t._sequenced = true;
            t._loops = Math.Max(t._loops, 1);
            DOTween.Remove(t);
            _items.Add(new Item { Time = _duration, Tween = t });
            _duration += t.FullDuration;
        }

        internal void AddCallback(TweenCallback callback) => _items.Add(new Item { Time = _duration, Callback = callback });

        internal void AddInterval(float interval) => _duration += interval;

        internal override void Startup()
        {
        }

        internal override void Apply(float loopTime, int completedLoops)
        {
            if (completedLoops != _appliedLoop)
            {
                RewindChildren();
                _appliedLoop = completedLoops;
            }
            float t = _ease != Ease.Linear && _duration > 0f ? DOTween.Evaluate(_ease, loopTime / _duration) * _duration : loopTime;
            int version = _version;
            foreach (var item in _items)
            {
                if (t < item.Time)
                {
                    break;
                }
                if (item.Tween == null)
                {
                    if (!item.Fired)
                    {
                        item.Fired = true;
                        DOTween.Invoke(item.Callback);
                    }
                }
                else if (!item.Tween._complete)
                {
                    float local = t - item.Time;
                    var child = item.Tween;
                    child.Advance(local >= child.FullDuration - 1e-5f ? float.PositiveInfinity : Math.Max(0f, local - child.Elapsed));
                }
                if (version != _version || !_active)
                {
                    return;
                }
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            _appliedLoop = 0;
            RewindChildren();
        }

        private void RewindChildren()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Fired = false;
                _items[i].Tween?.Rewind();
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var item in _items)
            {
                if (item.Tween != null && item.Tween._active)
                {
                    item.Tween._active = false;
                    item.Tween._version++;
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// This stub keeps the getter, setter, start value and end value private and never stores a
    /// TPlugOptions value; DOTween's TweenerCore exposes them as public fields along with
    /// plugOptions.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly Func<T1, T2, float, T1, T1> _evaluate;
        private T1 _startValue;
        private T2 _endValue;

        /// <summary>evaluate(start, end, progress, current) gives the value to set; progress counts finished
        /// incremental loops plus the eased time of this loop.</summary>
        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1, T1> evaluate)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            _evaluate = evaluate;
        }

        internal override void Startup() => _startValue = _getter();

        internal override void ApplyValue(float factor) => _setter(_evaluate(_startValue, _endValue, factor, _getter()));

        /// <summary>Sets a new end value (and duration when above 0) and rewinds the tween without pausing it.</summary>
        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false)
        {
            if (!_active || _sequenced)
            {
                return this;
            }
            _endValue = (T2)newEndValue;
            if (newDuration > 0f)
            {
                _duration = newDuration;
            }
            if (snapStartValue && _started)
            {
                _startValue = _getter();
            }
            Rewind();
            _version++;
            return this;
        }
    }
}
