/*
 * Shows and hides a loading overlay: the background and spinner fade over half a second, and the
 * loading sound and animator start or stop with them.
 */
using core.utilities;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Scripts.Menus
{
    public class LoadingServerManager : MonoBehaviour
    {
        public Image BlackBackground, Loading;
        public Animator LoadingAnimator;

        public void ShowLoading()
        {
            AudioHelper.StopAudio("Loading");
            AudioHelper.LaunchTheme("Loading");

            BlackBackground.DOFade(1, 0.5f);
            Loading.DOFade(1, 0.5f);
            LoadingAnimator.enabled = true;
            LoadingAnimator.Play("loading");
        }

        public void HideLoading()
        {
            AudioHelper.FadeOutAndStop("Loading");
            
            BlackBackground.DOFade(0, 0.5f);
            Loading.DOFade(0, 0.5f);
            // Disabling the animator freezes the spinner on its current frame while the images
            // fade out.
            LoadingAnimator.enabled = false;
        }
    }
}
