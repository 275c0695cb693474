/*
 * Passes background show and hide requests to the ThemeSelectorManager found at Start, and fades
 * this object's Image to transparent over 0.15 seconds.
 */
using DG.Tweening;
using core.utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class LockBehavior : MonoBehaviour
    {
        private ThemeSelectorManager _themeSelectorManager;
        
        private void Start()
        {
            _themeSelectorManager = FindObjectOfType<ThemeSelectorManager>();
        }

        public void HideBackgroundImg()
        {
            _themeSelectorManager.HideBackgroundImg();
        }

        public void ShowBackgroundImg()
        {
            _themeSelectorManager.ShowBackgroundImg();
        }

        public void HideLock()
        {
            GetComponent<Image>().DOFade(0, 0.15f);
        }
    }
}
