// Stand-in for DOTween's module and Pro shortcuts (DOTweenModuleSprite, DOTweenModuleUI, ShortcutExtensionsTMPText, ShortcutExtensionsTk2d): a headless version for the game's scripts.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.ToColor(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return DOTween.ToColor(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this TMP_Text target, float endValue, float duration)
        {
            var t = target.transform;
            return DOTween.ToVector(target, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFontSize(this TMP_Text target, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, () => target.fontSize, v => target.fontSize = v, endValue, duration, (s, e, f, cur) => s + (e - s) * f);
        }

        /// <summary>Writes endValue in over time: the first characters of endValue, then what is left of the start text.</summary>
        public static TweenerCore<string, string, StringOptions> DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // In this stub richTextEnabled, scrambleMode and scrambleChars are ignored; DOTween
            // uses them to keep rich-text tags whole and to fill characters not yet written with
            // random ones.
            endValue ??= "";
            return new TweenerCore<string, string, StringOptions>(target, () => target.text ?? "", v => target.text = v, endValue, duration, (s, e, f, cur) =>
            {
                int shown = Math.Clamp((int)MathF.Round(e.Length * f), 0, e.Length);
                return shown >= e.Length ? e : e.Substring(0, shown) + (s.Length > shown ? s.Substring(shown) : "");
            });
        }
    }

    public static class ShortcutExtensionsTk2d
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this tk2dBaseSprite target, Color endValue, float duration)
        {
            return DOTween.ToColor(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this tk2dBaseSprite target, float endValue, float duration)
        {
            return DOTween.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this tk2dBaseSprite target, float endValue, float duration)
        {
            return DOTween.ToVector(target, () => target.scale, v => target.scale = v, new Vector3(endValue, 0f, 0f), duration, 0);
        }
    }
}
