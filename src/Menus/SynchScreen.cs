/*
 * Runs the text and icon fades of the two-step sync screen. Start loads localized titles and, on
 * touch interfaces, swaps the first title for its mobile variant almost at once. Update watches
 * the InputManager's last input device and rewrites the titles when its name changes.
 * HideFirstPart, run as a coroutine, fades the first step out, reveals the second step and then
 * sets CanBeat. The remaining methods fade the success title and blink the X symbol.
 */
using System.Collections;
using DG.Tweening;
using Game;
using Koreographer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using core;
using core.utilities;

namespace Menus
{
    public class SynchScreen : MonoBehaviour
    {
        public TextMeshProUGUI FirstTitle;
        public TextMeshProUGUI FirstTitleCalibrate;
        public TextMeshProUGUI ScndTitle;
        public TextMeshProUGUI ScndTitleMobile2;
        public TextMeshProUGUI ScndSubtitle;
        public TextMeshProUGUI ScndSubtitleMobile;
        public TextMeshProUGUI DelayValue;
        public TextMeshProUGUI DelayValue2;
        public TextMeshProUGUI SuccessTitle;

        public TextMeshProUGUI FirstTitleMobile;
        public GameObject ScndTitleMobile;

        public Image FirstAttackIcon;
        public Image SecondAttackIcon;

        public GameObject FirstTitleGo;
        public GameObject ScndTitlesGo;

        public TextMeshProUGUI XSymbol;

        public SynchronizingController SynchronizingController;

        private InputManager _inputManager;

        private const float TransitionTime = 1f;
        /// <summary>
        /// Device names are kept as strings and compared with _lastInput each frame to detect a
        /// change.
        /// </summary>
        private string _currentInput;
        private string _lastInput;

        private string _firstTitleKeyboard;
        private string _scndTitleKeyboard;
        private string _firstTitleController;
        private string _scndTitleController;
        
        private void Start()
        {
            _inputManager = Finder.FindInputManager();
            _firstTitleKeyboard = LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            _firstTitleController = LocalizationManager.DictionaryLanguages["synchFirstTitlePcKeyboard"];
            _scndTitleKeyboard = LocalizationManager.DictionaryLanguages["synchScndTitlePcKeyboard"];
            _scndTitleController = LocalizationManager.DictionaryLanguages["synchScndTitlePcKeyboard"];
            
            // _lastInput starts equal to the current device, so Update does not redo the titles
            // set just below.
            _currentInput = _inputManager.LastInput.ToString();
            _lastInput = _currentInput;
            SetInputTitles();

            if (PlatformUtils.IsTouchInterface)
            {
                // Fades of 0.01 seconds act as an immediate swap to the mobile first title.
                FirstTitleMobile.DOFade(1, 0.01f);
                FirstTitle.DOFade(0, 0.01f);
                FirstAttackIcon.DOFade(0, 0.01f);
                FirstTitleCalibrate.DOFade(0, 0.01f);
            }
        }

        private void Update()
        {
            _currentInput = _inputManager.LastInput.ToString();
            if (_lastInput != _currentInput)
            {
                SetInputTitles();
                _lastInput = _currentInput;
            }
        }

        private void SetInputTitles()
        {
            // Mouse and Keyboard use the keyboard titles, and the four controller names use the
            // controller titles; any other name leaves the text as it was.
            switch (_currentInput)
            {
                case "Mouse":
                    KeyboardTitles();
                    break;
                case "Keyboard":
                    KeyboardTitles();
                    break;
                case "X360":
                    ControllerTitles();
                    break;
                case "XOne":
                    ControllerTitles();
                    break;
                case "Sony":
                    ControllerTitles();
                    break;
                case "Switch":
                    ControllerTitles();
                    break;
            }
        }

        private void KeyboardTitles()
        {
            FirstTitle.text = _firstTitleKeyboard;
            ScndTitle.text = _scndTitleKeyboard;
        }

        private void ControllerTitles()
        {
            FirstTitle.text = _firstTitleController;
            ScndTitle.text = _scndTitleController;
        }

        /// <summary>
        /// Waits the full TransitionTime so the fades finish before the first group is deactivated.
        /// CanBeat is set only at the end, after the second part has started fading in.
        /// </summary>
        public IEnumerator HideFirstPart()
        {
            FirstTitle.DOFade(0, TransitionTime);
            FirstTitleMobile.DOFade(0, TransitionTime);
            FirstAttackIcon.DOFade(0, TransitionTime);
            FirstTitleCalibrate.DOFade(0, TransitionTime);
            var startTime = Time.time;
            while (Time.time < startTime + TransitionTime)
            {
                yield return null;
            }

            FirstTitleGo.SetActive(false);
            ShowSecondPart();

            SynchronizingController.CanBeat = true;
        }

        private void ShowSecondPart()
        {
            // Touch devices show the mobile title group instead of the desktop one, without the
            // attack icon; the delay values fade in on both.
            if (PlatformUtils.IsTouchInterface)
            {
                ScndTitleMobile.SetActive(true);
                ScndTitleMobile2.DOFade(1, 1.5f);
                ScndSubtitleMobile.DOFade(1, 1.5f);
            }
            else
            {
                ScndTitlesGo.SetActive(true);
                ScndTitle.DOFade(1, 1.5f);
                ScndSubtitle.DOFade(1, 1.5f);
                SecondAttackIcon.DOFade(1, 1.5f);
            }
            DelayValue.DOFade(1, 1.5f);
            DelayValue2.DOFade(1, 1.5f);
        }

        public void ShowSuccessTitle()
        {
            SuccessTitle.DOFade(1, TransitionTime);
        }

        public void HideSuccessTitle()
        {
            SuccessTitle.DOFade(0, 0.5f);
        }

        public void FlickrSymbol()
        {
            // Fades out over 0.3 seconds and back in over 0.3 seconds, one 0.6-second blink per
            // call.
            DOTween.Sequence()
                .Append(XSymbol.DOFade(0, 0.3f))
                .Append(XSymbol.DOFade(1, 0.3f));
        }
    }
}
