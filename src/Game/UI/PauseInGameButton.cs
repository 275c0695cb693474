/*
 * Shows the in-game pause button only on touch interfaces and hides it elsewhere. On touch screens
 * it moves the spree icon to the holder's position first. The button's action is forwarded to the
 * PauseController found at Start.
 */
using core.utilities;
using UnityEngine;

namespace Game.UI
{
    public class PauseInGameButton : MonoBehaviour
    {
        public RectTransform IconSpree;

        public RectTransform IconHolder;

        private PauseController _pauseController;

        private void Start()
        {
            _pauseController = FindObjectOfType<PauseController>();
            if (core.PlatformUtils.IsTouchInterface)
            {
                IconSpree.position = IconHolder.position;
                gameObject.SetActive(true);
            }
            else gameObject.SetActive(false);
        }

        public void OpenPause()
        {
            // Relies on the PauseController cached in Start.
            _pauseController.OpenPauseContainer();
        }
    }
}
