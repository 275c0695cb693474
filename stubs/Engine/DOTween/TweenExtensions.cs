// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions and TweenExtensions (settings, callbacks, sequences, control): a headless version for the game's scripts.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t._active)
            {
                t._ease = ease;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);

        /// <summary>Loops (-1 endless); no effect once the tween has started or is nested.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t._active && !t._started && !t._sequenced)
            {
                t._loops = loops == 0 ? 1 : loops;
                t._loopType = loopType;
            }
            return t;
        }

        /// <summary>isIndependentUpdate: the tween runs on unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t._active)
            {
                t._independentUpdate = isIndependentUpdate;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t._active)
            {
                t._onComplete = action;
            }
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t._active)
            {
                t._onStepComplete = action;
            }
            return t;
        }

        /// <summary>Adds t at the end; ignored (t plays on its own) when the sequence is gone or has started.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.Open)
            {
                s.AddTween(t);
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.Open && callback != null)
            {
                s.AddCallback(callback);
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.Open)
            {
                s.AddInterval(interval);
            }
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween (after completing it when complete is true); nested tweens are left to their sequence.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static void TogglePause(this Tween t)
        {
            if (t != null && t._active && !t._sequenced)
            {
                t._playing = !t._playing;
            }
        }

        /// <summary>A yield instruction that waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        private sealed class TweenWait : CustomYieldInstruction
        {
            private readonly Tween _tween;

            public TweenWait(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting => _tween != null && _tween._active && !_tween._complete;
        }
    }
}
