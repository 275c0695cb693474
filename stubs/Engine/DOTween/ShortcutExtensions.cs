// Stand-in for DOTween's DG.Tweening.ShortcutExtensions (Transform move/rotate/scale/shake, Material fade, DOKill): a headless version for the game's scripts.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.ToVector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.ToVector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, 1, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.ToVector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Fast: to the end angles by the shortest way; LocalAxisAdd: adds the angles on the local axes.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Quaternion, Vector3, float, Quaternion, Quaternion> evaluate;
            if (mode == RotateMode.LocalAxisAdd)
            {
                evaluate = (s, e, f, cur) => s * Quaternion.Euler(e * f);
            }
            else
            {
                evaluate = (s, e, f, cur) =>
                {
                    var from = s.eulerAngles;
                    var delta = new Vector3(Wrap(e.x - from.x), Wrap(e.y - from.y), Wrap(e.z - from.z));
                    return Quaternion.Euler(from + delta * f);
                };
            }
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, q => target.rotation = q, endValue, duration, evaluate);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, false, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, false, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, true, duration, new Vector3(strength, strength, strength), vibrato, randomness, false, fadeOut);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        private static float Wrap(float degrees) => degrees - 360f * MathF.Floor((degrees + 180f) / 360f);

        /// <summary>A shake of the local position or scale around its start: vibrato * duration random points
        /// (from UnityEngine.Random, each turned about 180 degrees +- randomness from the last), shrinking
        /// when fadeOut, then back to the start; walked linearly.</summary>
        private static Tweener Shake(Transform target, bool scale, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < count; i++)
            {
                if (i > 1)
                {
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                float size = fadeOut ? (float)(count - i) / count : 1f;
                float rad = angle * MathF.PI / 180f;
                float z = strength.z != 0f ? UnityEngine.Random.Range(-1f, 1f) : 0f;
                offsets[i] = new Vector3(MathF.Cos(rad) * strength.x * size, MathF.Sin(rad) * strength.y * size, z * strength.z * size);
            }
            DOGetter<Vector3> getter = scale ? () => target.localScale : () => target.localPosition;
            DOSetter<Vector3> setter = scale ? v => target.localScale = v : v => target.localPosition = v;
            var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, Vector3.zero, duration, (s, e, f, cur) =>
            {
                float at = Math.Clamp(f, 0f, 1f) * count;
                int index = Math.Min((int)at, count - 1);
                var v = s + offsets[index] + (offsets[index + 1] - offsets[index]) * (at - index);
                return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
            });
            tween._ease = Ease.Linear;
            return tween;
        }
    }
}
