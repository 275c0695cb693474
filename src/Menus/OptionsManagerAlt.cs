/*
 * Opens and closes the main menu's options window. The window shows either a guest sign-up section
 * or the player's security key, in a normal or a small layout chosen by the resolution check.
 * OpenWindow and CloseWindow pass focus between the window and the main menu's options selector,
 * and _open and _closing keep them from overlapping during the close animation and the 0.6 s wait.
 * Update polls the back input each frame and routes it through CloseAction, which holds back while
 * a dropdown, slider or share is active. Guest sign-up goes through TryCreateUser and the
 * dispatcher's connection events.
 */
using System.Collections;
using Code.Scripts.Game.UI;
using core;
using static core.configs.Values;
using core.utilities;
using DG.Tweening;
using Game.UI;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class OptionsManagerAlt : MonoBehaviour
    {
        #region Public variables

        public MainMenuShower MainMenu;
        public GameObject       Options;
        public GameObject       BlackBgSecurityGo;
        public GameObject       GuestSection;
        public GameObject       SecKeySection;
        public GameObject       SecKeySectionSm;
        public Animator         OptionsWindowAnimator;
        public Image            BlackBgOptions;
        public TextMeshProUGUI  SecurityKeyText;
        public TextMeshProUGUI  SecurityKeyTextSm;

        public UIOptionSelectorBase OptionsMenuSelector;
        public UIOptionSelectorBase OptionsBackSelector;

        public Button               OptionsButton;
        public ShareManager         ShareManager;
        public TextMeshProUGUI      TwitterBtnTxt;
        public PopupExitManager     PopupExitManager;
        /// <summary>
        /// These flags are set from outside. DropdownOpen or InSlider makes CloseAction ignore the
        /// back input, and Twitter makes it interrupt the share instead of closing.
        /// </summary>
        public bool                 DropdownOpen = false;
        public bool                 InSlider = false;
        public bool                 Twitter = false;
        public PopupManager         PopupNotificationManager;
        public LogoutUser           LogoutUser;

        #endregion

        #region Private variables

        private PlayerManager       _playerManager;
        private PlayerSaveManager   _playerSaveManager;
        private MenuSelectionsManager _menuSelectionsManager;
        /// <summary>
        /// True from CloseWindow until FadeBackground ends; OpenWindow refuses to run in that time.
        /// </summary>
        private bool                _closing;
        private bool                _open;
        private bool                _tryingCreateUser;
        private bool                _controlsPanelVisible;
        private bool                _pollingInputForRemap;
        /// <summary>
        /// Remembers which security key layout SetKeyBox chose, so that OpenWindow can fill in the
        /// matching text.
        /// </summary>
        private bool                _badRes;

        #endregion

        #region Monobehavior functions

        private void Awake()
        {
            _playerManager         = Finder.FindPlayerManager();
            _playerSaveManager     = Finder.FindSaveManager();
            _menuSelectionsManager = Finder.FindSelectionsManager();
        }

        private void Start()
        {
            // Subscribed in Start and removed only in OnDestroy, so the handlers stay attached
            // while the object is disabled.
            EventDispatcher.ConnectionEvent     += ConnectionAccepted;
            EventDispatcher.NoConnectionEvent   += ConnectionDeclined;
            SetResponsivenessBox(false, "");
        }

        private void OnDestroy()
        {
            EventDispatcher.ConnectionEvent   -= ConnectionAccepted;
            EventDispatcher.NoConnectionEvent -= ConnectionDeclined;
        }

        /// <summary>
        /// If valueChanged is true, the given resolution is checked; otherwise the resolution saved
        /// under the "resolution" preference is checked.
        /// </summary>
        public void SetResponsivenessBox(bool valueChanged, string resol)
        {
            if (valueChanged)
            {
                SetKeyBox(resol,false);
            }
            else
            {
                var saveRes = PlayerPrefs.GetString("resolution");
                SetKeyBox(saveRes,false);
            }
        }
        private void SetKeyBox( string currentResolution, bool inverted)
        {
            // A match shows the small key section, anything else shows the normal one. The
            // player's key goes into the visible text and the result is stored in _badRes.
            var resBadBool = Resolutions.ItsTheResolution(currentResolution);
            if (inverted) resBadBool = !resBadBool;
            if (resBadBool)
            {
                SecKeySection.SetActive(false);
                SecKeySectionSm.SetActive(true);
                _badRes = true;
                SecurityKeyTextSm.text = _playerManager.SecurityKey;
            }
            else
            {
                SecKeySection.SetActive(true);
                SecKeySectionSm.SetActive(false);
                _badRes = false;
                SecurityKeyText.text = _playerManager.SecurityKey;
            }
        }

        public void OpenWindow()
        {
            // Ignored while open or still closing, so presses during the close animation do
            // nothing.
            if (_open || _closing) return;
            OptionsMenuSelector.PointerExit();
            // The menu entry is disabled while the window is up; FadeBackground turns it back on
            // and reselects it.
            OptionsMenuSelector.enabled = false;
            OptionsButton.enabled       = false;
            MainMenu.InMainMenu         = false;
            Options.SetActive(true);
            // Dims the backdrop to 0.64 alpha over 0.15 s.
            BlackBgOptions.DOFade(0.64f, 0.15f);
            

            if (_playerManager.IsGuest)
            {
                SecKeySection.SetActive(false);
                GuestSection.SetActive(true);
            }
            else
            {
                // The guest section goes and the key section matching _badRes shows its key, so a
                // guest who has just signed up sees the key.
                GuestSection.SetActive(false);
                if (_badRes)
                {
                    SecKeySectionSm.SetActive(true);
                    SecurityKeyTextSm.text = _playerManager.SecurityKey;
                }
                else
                {
                    SecKeySection.SetActive(true);
                    SecurityKeyText.text = _playerManager.SecurityKey;
                }
            }
            CheckTwitterOption();
            _open = true;
        }

        private void CheckTwitterOption()
        {
            string buttonText;
            // An unset preference reads as 0 and shows the connect text. Otherwise the text is the
            // unlink label followed by ": @" and the stored user name.
            if (PlayerPrefs.GetInt("twitterAuthorized") == 0)
            {
                buttonText= LocalizationManager.DictionaryLanguages["twitterConnect"];
                TwitterBtnTxt.text = buttonText;
            }
            else
            {
                buttonText = LocalizationManager.DictionaryLanguages["unlinkTwitter"];
                TwitterBtnTxt.text = buttonText+": @" + PlayerPrefs.GetString("twitterUser");
            }
            
            
        }

        public void CloseWindow()
        {
            // _open drops at once, while _closing holds until the coroutine finishes, which blocks
            // reopening in between.
            if (!_open) return;
            _open    = false;
            _closing = true;
            BlackBgOptions.DOFade(0f, 0.25f);
            _menuSelectionsManager.DeselectCurrent();

            OptionsWindowAnimator.Play("window_close");
            AudioHelper.LaunchTheme("Cancel_Action");
            StartCoroutine(FadeBackground(Options));
        }

        /// <summary>
        /// Waits 0.6 s of Time.time for the close animation, then hides the window and the security
        /// backdrop, clears _closing and returns focus to the main menu's options entry.
        /// </summary>
        private IEnumerator FadeBackground(GameObject thisObject)
        {
            
            OptionsBackSelector.PointerExit();
            float startTime = Time.time;

            while (Time.time < startTime + .6f) yield return null;

            thisObject.SetActive(false);
            BlackBgSecurityGo.SetActive(false);
            _closing = false;
            MainMenu.InMainMenu = true;
            // Tells the exit popup that the main menu is visible again, so its close refocuses the
            // exit button.
            PopupExitManager.MainMenuVisible = true;
            OptionsMenuSelector.enabled = true;
            OptionsMenuSelector.SelectExternal();
            OptionsButton.enabled = true;
        }

        private void Update()
        {
            if (!_controlsPanelVisible) BackFromOptions();
        }

        #endregion

        #region Input functions

        private void BackFromOptions()
        { 
            // CloseWindow is wrapped in CloseAction, so the dropdown, slider and share guards
            // apply before it runs.
            CheckBackAction(() => CloseAction(CloseWindow));
        }

        /// <summary>
        /// If the last input came from the keyboard, Cancel triggers the action; for any other
        /// device, Close does.
        /// </summary>
        private void CheckBackAction(System.Action BackAction)
        {
            if (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard
                || InputHandler.LastInputUsed == InputHandler.LastController.Keyboard)
            {
                if (InputHandler.Cancel()) BackAction.Invoke();
            }
            else
            {
                if (InputHandler.Close()) BackAction.Invoke();
            }
        }

        /// <summary>
        /// Returns without closing while a dropdown or slider is in use. During a Twitter share it
        /// interrupts the share instead.
        /// </summary>
        private void CloseAction(System.Action closeAction)
        {
            if (DropdownOpen || InSlider)
            {
                return;
            }

            if (Twitter)
            {
                ShareManager.InterruptShare();
                return;
            }
            
            
            closeAction.Invoke();
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Only guests can start this. The flag lets the connection handlers tell this request
        /// apart from events raised for others.
        /// </summary>
        public void TryCreateUser()
        {
            if (!_playerManager.IsGuest) return;
            _tryingCreateUser = true;
            _playerSaveManager.GetConnectionPopup();
        }

        #endregion

        #region Private functions

        #region Connection popup functions

        private void ConnectionAccepted()
        {
            // The flag is cleared first, so a repeated event does nothing. On success the window
            // closes and the guest is logged out.
            if(!_tryingCreateUser) return;
            _tryingCreateUser = false;
            CloseWindow();
            LogoutUser.LogoutGuest();
        }

        private void ConnectionDeclined()
        {
            if(!_tryingCreateUser) return;
            _tryingCreateUser = false;
            // On failure the window stays open and an error popup is shown.
            PopupNotificationManager.ShowPopup(core.configs.Popups.Texts.ErrNoConnection, false, true);
        }

        #endregion
        #endregion
        

    }
}
