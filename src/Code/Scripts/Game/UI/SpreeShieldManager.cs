using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Scripts.Game.UI
{
    /// <summary>
    /// Shows the extra shield a long spree gives. ScoreManager grants the shield once per spree
    /// (through StarSpreeManager.SetShield) and, through ShieldIcon, calls AddSpreeShield so the
    /// spree shield icon pops in beside the shield and fades away again.
    /// </summary>
    public class SpreeShieldManager : MonoBehaviour
    {
        public Image SpreeShieldImage;

        private const float FadeInTime = 0.2f;
        private const float ShowTime = 1.5f;
        private const float FadeOutTime = 0.5f;

        private Sequence _showSequence;

        /// <summary>
        /// Restarts the show if the icon is still on screen from an earlier spree.
        /// </summary>
        public void AddSpreeShield()
        {
            _showSequence.Kill();
            SpreeShieldImage.transform.localScale = Vector3.one;

            // Fades in while popping to 1.25 and back, stays, then fades out: about 2.2 s in all.
            _showSequence = DOTween.Sequence()
                .Append(SpreeShieldImage.DOFade(1, FadeInTime))
                .Append(SpreeShieldImage.transform.DOScale(1.25f, 0.05f))
                .Append(SpreeShieldImage.transform.DOScale(1f, 0.05f))
                .AppendInterval(ShowTime)
                .Append(SpreeShieldImage.DOFade(0, FadeOutTime));
        }
    }
}
