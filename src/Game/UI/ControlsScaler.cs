/*
 * Scales this control layout to 0.8 when the resolution string stored in PlayerPrefs under
 * "resolution" passes Resolutions.ItsTheResolution, and to full size otherwise.
 */
using core.configs;
using static core.configs.Values;
using DG.Tweening;
using UnityEngine;

namespace Game.UI
{
    public class ControlsScaler : MonoBehaviour
    {
        public Transform MyTransform;
        public ScaleManager ScaleManager;

        public void MakeResponsive()
        {
            ResponsiveControls();
        }

        public void ResponsiveControls()
        {
            var currentResolution = PlayerPrefs.GetString("resolution");
            SetKeyBox(currentResolution, true);
        }

        private void SetKeyBox(string currentResolution, bool inverted)
        {
            if (Resolutions.ItsTheResolution(currentResolution))
            {
                // The 0.01-second tween makes the change practically instant while still going
                // through DOTween.
                MyTransform.DOScale(0.8f, 0.01f);
            }
            else
            {
                MyTransform.DOScale(1f, 0.01f);
            }
        }
    }
}
