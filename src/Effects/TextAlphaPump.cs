/*
 * Makes a TextMeshPro label pulse without end: it fades to opaque over 1.1 s, then to transparent,
 * and each tween's completion starts the opposite tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Effects
{
    public class TextAlphaPump : MonoBehaviour
    {
        private TextMeshProUGUI _textLabel;

        private void Awake()
        {
            _textLabel = GetComponent<TextMeshProUGUI>();
            TextPump();
        }

        private void TextPump(bool fadeOut = false)
        {
            var endValue = fadeOut ? 0f : 1f;

            _textLabel.DOFade(endValue, 1.1f)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                    TextPump(!fadeOut)
                );
        }
    }
}
