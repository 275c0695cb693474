/*
 * Shows a timed message popup. The text and the success or error sprite are set, the show
 * animation plays, and after ShowingTime a coroutine plays the hide animation. The sonarScene flag
 * selects the alternate pair of show and hide animations. The component references are cached in
 * Start, so ShowPopup relies on Start having run.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class PopupManager : MonoBehaviour
    {
        public float ShowingTime;

        public Sprite PopupError;

        public Sprite PopupSuccess;

        public TextMeshProUGUI MessagePopup;

        private Image _imgPopup;

        private Animator _animatorPopup;

        private Localize _myLocalize;

        private void Start()
        {
            _imgPopup = GetComponent<Image>();
            _animatorPopup = GetComponent<Animator>();
            _myLocalize = MessagePopup.GetComponent<Localize>();
        }

        /// <summary>
        /// Calls are not cancelled. Each one starts its own timer, and each timer plays the hide
        /// animation when it runs out.
        /// </summary>
        public void ShowPopup(string message, bool success, bool sonarScene)
        {
            SetupPopup(message, success);
            _animatorPopup.Play(!sonarScene ? "popup_show" : "popup_show_sonar");
            StartCoroutine(ActivePopup(sonarScene));
        }

        private IEnumerator ActivePopup(bool sonarScene)
        {
            float startTime = Time.time;
            while(Time.time < startTime + ShowingTime)
            {
                yield return null;
            }
            HidePopup(sonarScene);
        }

        private void HidePopup(bool sonarScene)
        {
            _animatorPopup.Play(!sonarScene ? "popup_hide" : "popup_hide_sonar");
        }

        private void SetupPopup(string message, bool success)
        {
            MessagePopup.text = message;
            // The font is refreshed after the text is replaced, so the new message uses the font
            // chosen by Localize.
            _myLocalize.UpdateFont();
            _imgPopup.sprite = success ? PopupSuccess : PopupError;
        }
    }
}
