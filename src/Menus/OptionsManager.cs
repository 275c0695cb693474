/*
 * Runs the main menu's options window and its controls-remapping sub-panel. OpenWindow and
 * CloseWindow pass focus between the window and the main menu's options selector, and _open and
 * _closing stop them from overlapping while the close animation and the 0.6 s wait run. Each frame
 * Update reads the back or close input and sends it to the options window or the controls panel,
 * depending on _controlsPanelVisible. The security key is shown in a normal or a small layout
 * chosen by a resolution check, and guests see a sign-up section instead. TryCreateUser waits for
 * the dispatcher's connection events, then either closes the window and logs the guest out or
 * shows an error popup.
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
using static core.configs.Colors;

namespace Menus
{
    public class OptionsManager : MonoBehaviour
    {
        #region Public variables

        public MainMenuShower   MainMenu;
        public GameObject       Options;
        public GameObject       BlackBgSecurityGo;
        public GameObject       GuestSection;
        public GameObject       SecKeySection;
        public GameObject       SecKeySectionSm;
        public GameObject       ControlsRoot;
        public GameObject       ControlsPanel;
        public ControlsScaler   ControlsScaler;
        public Animator         OptionsWindowAnimator;
        public Image            BlackBgOptions;
        public Image            BlueBgControls;
        public GameObject       ResolutionsDropdown;
        public GameObject       FullscreenToggle;
        public TextMeshProUGUI  SecurityKeyText;
        public TextMeshProUGUI  SecurityKeyTextSm;

        public UIOptionSelectorBase ResolutionsSelector;
        public UIOptionSelectorBase OptionsMenuSelector;
        public UIOptionSelectorBase OptionsBackSelector;
        public UIOptionSelectorBase ControlsMenuSelector;
        public UIOptionSelectorBase ControlsBackSelector;
        public UIOptionSelectorBase MainAttackButtonSelector;
        public Image                KeyboardDarkOverlay;
        public Image                ControllerDarkOverlay;
        public Button               ResolutionsButton;
        public Button               OptionsButton;
        public ShareManager         ShareManager;
        public TextMeshProUGUI      TwitterBtnTxt;
        public PopupExitManager     PopupExitManager;
        /// <summary>
        /// These three flags are set from outside. While DropdownOpen or InSlider is true the back
        /// input is swallowed; while Twitter is true it interrupts the share instead of closing the
        /// window.
        /// </summary>
        public bool                 DropdownOpen = false;
        public bool                 InSlider = false;
        public bool                 Twitter = false;
        public PopupManager         PopupNotificationManager;
        public LogoutUser           LogoutUser;

        #endregion

        #region Private variables

        private Game.InputManager   _inputManager;
        private PlayerManager       _playerManager;
        private PlayerSaveManager   _playerSaveManager;
        private MenuSelectionsManager _menuSelectionsManager;
        private ControlsMapperReference _controlsMapperReference;
        /// <summary>
        /// True from CloseWindow until FadeBackground finishes. OpenWindow refuses to run during
        /// that time, so the window cannot reopen mid-close.
        /// </summary>
        private bool                _closing;
        private bool                _open;
        private bool                _tryingCreateUser;
        /// <summary>
        /// Decides which back handler Update polls. It is set in OpenControls and cleared only in
        /// ControlsClosed, after the fade-out completes.
        /// </summary>
        private bool                _controlsPanelVisible;
        /// <summary>
        /// Set through SetMappingFlag while a binding is being listened for, so that a back press
        /// then does not close the controls panel.
        /// </summary>
        private bool                _pollingInputForRemap;
        /// <summary>
        /// Records which security key layout SetKeyBox last chose, so that OpenWindow can show the
        /// matching one.
        /// </summary>
        private bool                _badRes;

        #endregion

        #region Monobehavior functions

        /// <summary>
        /// These lookups run in Awake, so the references are ready before Start and before the
        /// first Update.
        /// </summary>
        private void Awake()
        {
            _inputManager          = Finder.FindInputManager();
            _playerManager         = Finder.FindPlayerManager();
            _playerSaveManager     = Finder.FindSaveManager();
            _menuSelectionsManager = Finder.FindSelectionsManager();
            _controlsMapperReference = Finder.FindControlMapperReference();
        }

        private void Start()
        {
            // Subscribed in Start and removed only in OnDestroy, so the handlers stay attached
            // even while the object is disabled.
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
        /// When valueChanged is true, resol is the newly chosen resolution. When it is false, the
        /// resolution saved under the "resolution" preference is used instead. Both paths go to
        /// SetKeyBox.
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
            // If the resolution check matches, the small key section is shown and the normal one
            // hidden, otherwise the reverse. In both cases the player's key goes into the visible
            // text and the choice is stored in _badRes.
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
            // Ignored while the window is open or still closing, so repeated presses during the
            // close animation do nothing.
            if (_open || _closing) return;
            // The menu entry is unhighlighted and disabled while the window is up, so main-menu
            // navigation cannot reach it. FadeBackground re-enables it.
            OptionsMenuSelector.PointerExit();
            OptionsMenuSelector.enabled = false;
            OptionsButton.enabled       = false;
            MainMenu.InMainMenu         = false;
            Options.SetActive(true);
            // Dims the backdrop to 0.64 alpha over 0.15 s; CloseWindow fades it back to 0.
            BlackBgOptions.DOFade(0.64f, 0.15f);
            

            if (_playerManager.IsGuest)
            {
                SecKeySection.SetActive(false);
                SecKeySectionSm.SetActive(false);
                GuestSection.SetActive(true);
            }
            else
            {
                GuestSection.SetActive(false);
                // Which registered-player section appears depends on the last SetKeyBox result,
                // not on a fresh resolution check.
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

            // Focus moves to the resolutions selector, so keyboard or controller navigation starts
            // inside the window.
            ResolutionsSelector.enabled = true;
            ResolutionsSelector.SelectExternal();
            ResolutionsButton.interactable = true;
            CheckTwitterOption();
            _open = true;
        }

        private void CheckTwitterOption()
        {
            string buttonText;
            // GetInt returns 0 for a key that was never saved, so an unset preference shows the
            // connect text. Otherwise the button shows the unlink text, a colon and the stored
            // user name, for example "<unlinkTwitter text>: @<twitterUser>".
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
            // Only an open window can close. _open drops at once, while _closing stays true until
            // FadeBackground ends.
            if (!_open) return;
            _open    = false;
            _closing = true;
            BlackBgOptions.DOFade(0f, 0.25f);
            // Clears the highlight from whatever item the selections manager still holds.
            _menuSelectionsManager.DeselectCurrent();

            OptionsWindowAnimator.Play("window_close");
            AudioHelper.LaunchTheme("Cancel_Action");
            StartCoroutine(FadeBackground(Options));
        }

        /// <summary>
        /// Waits 0.6 s of Time.time, one frame at a time, so the close animation can play. It then
        /// hides the window and the security backdrop, clears _closing and hands focus back to the
        /// main menu's options entry.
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
            // Tells the exit popup that the main menu is showing again, so its close returns focus
            // to the exit button rather than to the username selector.
            PopupExitManager.MainMenuVisible = true;
            OptionsMenuSelector.enabled = true;
            OptionsMenuSelector.SelectExternal();
            OptionsButton.enabled = true;
        }

        private void Update()
        {
            // Only one back handler runs per frame: the controls panel's while the panel is
            // visible, otherwise the options window's.
            if (!_controlsPanelVisible) BackFromOptions();
            else BackFromControls();
        }

        /// <summary>
        /// Back input is swallowed while a dropdown or slider is in use. During a Twitter share it
        /// interrupts the share instead of closing the window.
        /// </summary>
        private void CloseAction()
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
            
            CloseWindow();
        }

        #endregion

        #region Input functions

        private void BackFromControls()
        {
            // While a remap is listening for input, back presses are left to the remap and the
            // panel stays open.
            if (_pollingInputForRemap) return;
            CheckBackAction(CloseControls);
        }
        private void BackFromOptions()
        {
            
            
            // Keyboard and mouse use the Back action; every other device uses Close.
            if(InputHandler.LastInputUsed == InputHandler.LastController.Keyboard
               || InputHandler.LastInputUsed == InputHandler.LastController.Mouse)
            {
                if (InputHandler.Back()) CloseAction();
            }
            else 
            {
                if (InputHandler.Close()) CloseAction();
            }
        }

        /// <summary>
        /// Uses the same device split as BackFromOptions but runs the action it is given. The
        /// controls panel passes CloseControls here.
        /// </summary>
        private void CheckBackAction(System.Action BackAction)
        {
            if (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard
                || InputHandler.LastInputUsed == InputHandler.LastController.Mouse)
            {
                if (InputHandler.Back()) BackAction.Invoke();
            }
            else
            {
                if (InputHandler.Close()) BackAction.Invoke();
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Only guests can start this. The flag makes the connection handlers act on this request
        /// and ignore connection events raised for other callers.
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
            // The flag is cleared before anything else, so a repeated event does nothing. On a
            // connection the window closes and the guest is logged out.
            if(!_tryingCreateUser) return;
            _tryingCreateUser = false;
            CloseWindow();
            LogoutUser.LogoutGuest();
        }

        private void ConnectionDeclined()
        {
            if(!_tryingCreateUser) return;
            _tryingCreateUser = false;
            // With no connection the window stays open and only an error popup is shown.
            PopupNotificationManager.ShowPopup(core.configs.Popups.Texts.ErrNoConnection, false, true);
        }

        #endregion

        #region Controls functions

        #region Public functions

        /// <summary>
        /// Disables and unhighlights the controls menu entry, activates the panel root and the
        /// control mapper, and fades the blue backdrop in. Only after the fade does ControlsOpen
        /// show the panel, make it responsive and focus the main attack button.
        /// </summary>
        public void OpenControls()
        {
            ControlsMenuSelector.enabled = false;
            ControlsMenuSelector.PointerExit();
            _menuSelectionsManager.DeselectCurrent();
            _controlsPanelVisible = true;
            FadeControlsPanel(true, delegate { ControlsOpen(true); });
            ControlsRoot.SetActive(true);
            _controlsMapperReference.ControlMapper.SetActive(true);
            DualShockLightManager.SetDS4Light(DS4Colors.ControlsMapper);
        }

        /// <summary>
        /// The panel and mapper hide at once, but the root and _controlsPanelVisible stay as they
        /// are until the fade-out completes. ControlsClosed then restores focus to the controls
        /// entry and the main menu light colour.
        /// </summary>
        public void CloseControls()
        {
            FadeControlsPanel(false, delegate { ControlsClosed(false); });
            _menuSelectionsManager.DeselectCurrent();
            ControlsBackSelector.PointerExit();
            ControlsPanel.SetActive(false);
            _controlsMapperReference.ControlMapper.SetActive(false);
        }

        public void SetMappingFlag(bool state)
        {
            _pollingInputForRemap = state;
        }

        #endregion

        private void ControlsOpen(bool appear)
        {
            ControlsPanel.SetActive(true);
            ControlsScaler.MakeResponsive();
            MainAttackButtonSelector.SelectExternal();
        }
        private void ControlsClosed(bool appear)
        {
            ControlsRoot.SetActive(false);
            _controlsPanelVisible = false;
            ControlsMenuSelector.enabled = true;
            ControlsMenuSelector.SelectExternal();
            DualShockLightManager.SetDS4Light(DS4Colors.MainMenu);
        }

        private void FadeControlsPanel(bool appear, TweenCallback completeDelegate)
        {
            // The colour is reset to Transparent when appearing and to White when hiding, then its
            // alpha tweens to 1 or 0 over 0.15 s. completeDelegate runs when the tween completes.
            var value = appear ? 1f : 0f;
            BlueBgControls.color = appear ? Transparent : White;
            BlueBgControls.DOFade(value, 0.15f).OnComplete(completeDelegate);
        }

        private void SetDarkOverlayState()
        {
            if (_inputManager.LastInput == InputHandler.LastController.Keyboard ||
                _inputManager.LastInput == InputHandler.LastController.Mouse)
            {
                KeyboardDarkOverlay.DOKill();
                ControllerDarkOverlay.DOKill();
                KeyboardDarkOverlay.color   = core.configs.Colors.ControlsMapper.OverlayOff;
                ControllerDarkOverlay.color = core.configs.Colors.ControlsMapper.OverlayOn; 
            }
            else
            {
                KeyboardDarkOverlay.DOKill();
                ControllerDarkOverlay.DOKill();
                KeyboardDarkOverlay.color   = core.configs.Colors.ControlsMapper.OverlayOn;
                ControllerDarkOverlay.color = core.configs.Colors.ControlsMapper.OverlayOff;
            }
        }

        #endregion

        #endregion
        

    }
}
