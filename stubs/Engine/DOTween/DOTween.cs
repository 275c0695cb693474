// Stand-in for DOTween's DG.Tweening.DOTween (the tween manager and its generic To/ToAlpha/Sequence/Kill calls): a headless version for the game's scripts.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only six easing types; DOTween's Ease also has the InOut variants, Back, Bounce, Flash and
    /// others.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        OutElastic
    }

    /// <summary>
    /// Yoyo is missing here; DOTween's LoopType has Restart, Yoyo and Incremental.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Incremental
    }

    /// <summary>
    /// Only two modes here; DOTween's RotateMode also has FastBeyond360 and WorldAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>
    /// Only None here; DOTween can also scramble with all, uppercase, lowercase, numeral or custom
    /// characters.
    /// </summary>
    public enum ScrambleMode
    {
        None
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            StandIn.Engine.Updating += Update;
            StandIn.Engine.Resetting += Clear;
        }

        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration, (s, e, f, cur) => s + (e - s) * f);
        }

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Fade(null, getter, setter, endValue, duration);
        }

        /// <summary>
        /// Matches a tween only by its target here; DOTween also matches a tween whose id equals
        /// targetOrId.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in _tweens)
            {
                if (t._active && !t._sequenced && Equals(t._target, targetOrId) && (!alsoCheckIfIsPlaying || (t._playing && !t._complete)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// As in IsTweening, an id is never matched here, while DOTween kills tweens by id as well
        /// as by target.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t._active && !t._sequenced && targetOrId != null && Equals(t._target, targetOrId))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween t)
        {
            t._createdFrame = Time.frameCount;
            _tweens.Add(t);
        }

        internal static void Remove(Tween t) => _tweens.Remove(t);

        /// <summary>DOTween's safe mode: a target that is a destroyed Unity object.</summary>
        internal static bool IsDead(object target) => target is UnityEngine.Object o && o == null;

        /// <summary>An alpha-only colour tween (DOFade): the other channels follow the target's current colour.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, getter, setter, new Color(0f, 0f, 0f, endValue), duration,
                (s, e, f, cur) => new Color(cur.r, cur.g, cur.b, s.a + (e.a - s.a) * f));
        }

        /// <summary>A full colour tween (DOColor).</summary>
        internal static TweenerCore<Color, Color, ColorOptions> ToColor(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, getter, setter, endValue, duration,
                (s, e, f, cur) => new Color(s.r + (e.r - s.r) * f, s.g + (e.g - s.g) * f, s.b + (e.b - s.b) * f, s.a + (e.a - s.a) * f));
        }

        /// <summary>A Vector3 tween; axis 0/1/2 moves only that component, -1 all of them.</summary>
        internal static TweenerCore<Vector3, Vector3, VectorOptions> ToVector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, int axis = -1, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, (s, e, f, cur) =>
            {
                var v = s + (e - s) * f;
                if (axis == 0) v = new Vector3(v.x, cur.y, cur.z);
                else if (axis == 1) v = new Vector3(cur.x, v.y, cur.z);
                else if (axis == 2) v = new Vector3(cur.x, cur.y, v.z);
                return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
            });
        }

        /// <summary>The eased 0..1 progress of a normalized time t.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            const float halfPi = MathF.PI / 2f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * halfPi);
                case Ease.OutSine: return MathF.Sin(t * halfPi);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    const float period = 0.3f;
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((t - period / 4f) * (2f * MathF.PI) / period) + 1f;
                default: return t;
            }
        }

        /// <summary>Runs a tween callback; an error in it is logged and the tween goes on (DOTween's safe mode).</summary>
        internal static void Invoke(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Update()
        {
            int frame = Time.frameCount;
            foreach (var t in _tweens.ToArray())
            {
                if (!t._active || t._sequenced || !t._playing || t._createdFrame == frame)
                {
                    continue;
                }
                // Safe mode: a tween whose target, or a sequence one of whose tweens' targets, was
                // destroyed is killed without completing.
                if (IsDead(t._target) || t is Sequence sequence && sequence.HasDeadTarget)
                {
                    t.Deactivate();
                    continue;
                }
                try
                {
                    t.Advance(t._independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // Safe mode: a tween whose target or field is missing is killed with a warning.
                    Debug.LogWarning("DOTween: target or field is missing, tween killed (" + e.GetType().Name + ")");
                    t.Deactivate();
                    continue;
                }
                if (t._active && t._complete)
                {
                    t.Deactivate();
                }
            }
            _tweens.RemoveAll(t => !t._active || t._sequenced);
        }

        private static void Clear()
        {
            foreach (var t in _tweens)
            {
                t._active = false;
            }
            _tweens.Clear();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct StringOptions
    {
    }

    public struct VectorOptions
    {
    }
}
