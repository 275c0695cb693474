/*
 * Places an image at one of four menu labels, sizes it to the label's rendered width and pulses
 * its alpha until told to stop. ShowSelector chooses the label by index and restarts the pulse,
 * and FadeOutAndStop fades the image out and then hides it.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class LineSelector : MonoBehaviour
    {
        public Transform PlayTxt;
        public Transform ModeTxt;
        public Transform OptionsTxt;
        public Transform RankingTxt;
        public TextMeshProUGUI PlayTmp;
        public TextMeshProUGUI ModeTmp;
        public TextMeshProUGUI OptionsTmp;
        public TextMeshProUGUI RankingTmp;

        private Image _sprite;
        
        private void Awake()
        {
            _sprite = GetComponent<Image>();
        }
        
        public void ShowSelector(int option)
        {
            // Values other than 0 to 3 leave the position and size unchanged but still restart the
            // animation.
            switch (option)
            {
                case 0: //play
                    transform.localPosition = PlayTxt.localPosition;
                    SetSelector(PlayTmp);
                    break;
                case 1: //mode
                    transform.localPosition = ModeTxt.localPosition;
                    SetSelector(ModeTmp);
                    break;
                case 2: // options
                    transform.localPosition = OptionsTxt.localPosition;
                    SetSelector(OptionsTmp);
                    break;
                case 3: //logros
                    transform.localPosition = RankingTxt.localPosition;
                    SetSelector(RankingTmp);
                    break;
            }
            SelectorAnimation();
        }

        private void SetSelector([NotNull] TextMeshProUGUI text)
        {
           if (text == null) throw new ArgumentNullException(nameof(text));
            
            text.ForceMeshUpdate();
            
            // ForceMeshUpdate first makes the rendered bounds match the current text, and only
            // visible characters count toward the width.
            var textSize = text.GetRenderedValues(true).x;
            // The height keeps a 32:290 ratio to the width; for example, a label 145 units wide
            // gives 145 × 32 / 290 = 16.
            var heightSize = textSize * 32f / 290f;
            GetComponent<RectTransform>().sizeDelta = new Vector2(textSize, heightSize);
        }
        
        private void SelectorAnimation()
        {
            // Killing tweens here also cancels a fade-out that FadeOutAndStop started just before,
            // which is the order GlowShower uses.
            HideSelector();
            FadeToVisible();
            _sprite.enabled = true;
        }

        private void HideSelector()
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<Image>();
            }
            _sprite.DOKill();
            _sprite.enabled = false;
        }

        public void FadeOutAndStop()
        {
            _sprite.DOFade(0, 0.5f).OnComplete(HideSelector);
        }

        private void FadeToVisible()
        {
            // FadeToVisible and FadeToInvisible call each other on completion, giving a
            // 1.85-second fade in each direction that repeats until HideSelector kills it.
            _sprite.DOFade(1, 1.85f).OnComplete(FadeToInvisible);
        }

        private void FadeToInvisible()
        {
            _sprite.DOFade(0, 1.85f).OnComplete(FadeToVisible);
        }
    }
}
