/*
 * Runs the main menu scene from the splash video to the point where the menu can be used, walking
 * the player through a headphones notice and then a username, guest or security-key box. Startup
 * goes from Awake to Start and then to StartMenu. StartMenu is reached when the splash video ends,
 * when the video is skipped, or directly when the logo was already shown. After that, SetSection
 * and UsernameOrMainMenu choose what to show. Every screen change follows the same pattern: fade a
 * full-screen black image in, wait in a Time.time coroutine about as long as the fade, switch
 * sections, then fade out. Private section flags tell Update which accept buttons to enable and
 * how to relink controller navigation each frame. Static dispatcher events, subscribed in Awake
 * and removed in OnDestroy, feed skip input, connection results and the guest fallback into this
 * flow.
 */
using System.Collections;
using Audio_SFX;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game.Database;
using Game.UI;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static core.configs.Colors;
using static core.configs.Colors.ColorButtons;
using static core.configs.Colors.DS4Colors;
using static core.configs.Popups.Texts;
using Settings = core.configs.Settings;

namespace Menus
{
    /// <summary>
    /// Scene component that expects a LoadScene on the same GameObject and one GameManager,
    /// PlayerManager, PlayerSaveManager and ObjectReference in the scene, all looked up once in
    /// GetComponents.
    /// </summary>
    public class MainMenuShower : MonoBehaviour
    {
        //Menu
        public GameObject MenuContainer;
        public GameObject MenuElements;

        //Headphones
        public GameObject HeadphonesNotice;

        //Select username
        public GameObject UsernameSection;
        
        //Add security key
        public GameObject EnterSecurityKeySection;

        //Guest-only box
        public GameObject GuestSection;

        //Black
        public Image BlackOpacity;

        //Buttons
        public Button PlayBtn;
        
        /// <summary>
        /// Update sets the interactable state of the username and key accept buttons every frame
        /// from whether their input field is empty. The guest button is only switched off, by
        /// EnterAsGuest.
        /// </summary>
        public Button AcceptBtnKey;
        public Button AcceptBtnUsername;
        public Button AcceptBtnGuest;

        /// <summary>
        /// Navigation target that Update links into the username box's neighbours when a name is
        /// typed and unlinks from them when the field is empty.
        /// </summary>
        public UIOptionSelectorBase AcceptBtnSelector;
        
        /// <summary>
        /// These two selectors are relinked by UpdateSecurityKeyControls depending on whether a key
        /// has been typed.
        /// </summary>
        public UIOptionSelectorBase AcceptKeyBtnSelector;
        public UIOptionSelectorBase BackKeyBtnSelector;
        
        public UIOptionSelectorBase ColorsBtnSelector;
        public UIOptionSelectorBase RecoverKeySelector;
        public UIOptionSelectorBase NameInputSelector;
        public UIOptionSelectorBase KeyInputSelector;
        /// <summary>
        /// Enabled and given the selection when the color box opens, and disabled again when it
        /// closes.
        /// </summary>
        public UIColorBoxSelector FirstColorSelected;
        
        //Input fields
        public TMP_InputField UsernameInput;
        public TMP_InputField SecurityKeyInput;
        
        /// <summary>
        /// Paired labels: SetAcceptTextUsername and SetAcceptTextSecurityKey keep exactly one label
        /// of each pair active.
        /// </summary>
        public GameObject AcceptTextEnabledUsername;
        public GameObject AcceptTextDisabledUsername;
        public GameObject AcceptTextEnabledKey;
        public GameObject AcceptTextDisabledKey;

        public UsernameShower UsernameShower;
        
        //Error messages
        public GameObject ErrorMsgUsername;
        public GameObject ErrorMsgKey;
        public TextMeshProUGUI ErrorMsgUsernameTxt;
        public TextMeshProUGUI ErrorMsgKeyTxt;
        
        //M+ glitch
        public ModePlusGlitchEffect ModePlusGlitchEffect;
        
        //Options manager
        public OptionsManager OptionsManager;
        public OptionsManagerAlt OptionsManagerAlt;

        //Popup notification manager
        public PopupManager PopupNotificationManager;
        
        //Exit manager
        public PopupExitManager PopupExitManager;

        //Line selector
        public LineSelector LineSelector;
        
        //Selectors
        public GameObject ColorsBox;
        
        /// <summary>
        /// While UsernameInputSelectorSprite is active, IsInUsername returns false. While
        /// RecoveryInputSelectorSprite is active, Update ignores the back input in the key section.
        /// </summary>
        public GameObject UsernameInputSelectorSprite;
        public GameObject RecoveryInputSelectorSprite;

        public Button ColorsBoxBtn;

        /// <summary>
        /// These images, and the sound effects below them, are switched together by
        /// SwitchUsernameButtonsState: raycastTarget controls mouse hits and IsActive controls the
        /// sound.
        /// </summary>
        public Image ColorsBoxImg; 
        public Image AcceptUsrnmImg;
        public Image NameInputImg;
        public Image RecoverKeyImg; 

        public SoundEffect ColorsSfx;
        public SoundEffect AcceptUsrnmSfx;
        public SoundEffect NameInputSfx;
        public SoundEffect RecoverKeySfx;

        public Animator ColorsBoxAnimator;

        /// <summary>
        /// Marker moved onto the chosen color box. It is reset to CBlue, which is color 1, whenever
        /// the username box is prepared.
        /// </summary>
        public Transform HoverSelectedColor;

        //Username SelectedColor
        public Image BtnColors;
        public TextMeshProUGUI InputNameTxt;
        
        //Logos
        public VideoPlayer LogoSplashVideo;
        public VideoClip DesktopLogo;
        public VideoClip MobileLogo;

        //Color Boxes
        public Transform CBlue;
        public Transform CRed;
        public Transform CLightBlue;
        public Transform COrange;
        public Transform CPurple;
        public Transform CYellow;
        public Transform CPink;
        public Transform CGreen;
        public Transform CLightPink;
        public Transform CGreenBlue;

        //Exit
        public GameObject ExitButton;
        
        //Some flag to control if it is used the popups from menu
        public bool InMainMenu = false;
        
        // Color selected in menu
        public System.Collections.Generic.List<Button> ColorsButtons;

        //Managers
        private Game.GameManager _gameManager;
        /// <summary>
        /// Found once in GetComponents. Every later method assumes these references are present.
        /// </summary>
        private Player.PlayerManager _playerManager;
        private PlayersChecker _playersChecker;
        private SecurityKeyChecker _securityKeyChecker;
        private PlayerSaveManager _playerSaveManager;
        private Game.ObjectReference _objectReference;

        private LoadScene _loadScene;
        
        private const float NoticeTime = 1.75f;
        
        //Sections
        private bool _inUsernameSection = false;
        /// <summary>
        /// Section flags read by Update. During the 0.75 second key window transition,
        /// _inUsernameSection and _inKeySection are both true.
        /// </summary>
        private bool _inKeySection = false;
        private bool _inColorsSection = false;
        private bool _inGuestSection = false;
        //Headphones
        private IEnumerator _headphonesEnumerator;
        /// <summary>
        /// _usernameSent blocks repeated username submits until PlayerFromServerResult clears it.
        /// _keySubmitted marks the next connection event as the answer to a key submit.
        /// </summary>
        private bool _usernameSent = false;
        private bool _keySubmitted = false;

        /// <summary>
        /// _gameManager is used on the last line, so GetComponents must run before it. The logo
        /// clip is assigned and prepared first, so it can be loading before Start plays it.
        /// </summary>
        private void Awake()
        {
            AssignLogoVersion();
            GetComponents();
            SetDispatchers();
            SetExitButton();
            
            _gameManager.SetModeNotPlaying();
        }

        private void Start()
        {
            // Runs after Awake, so _gameManager and the loopPointReached subscription already
            // exist.
            ShowIxneFenLogo();
        }

        // Set logo splash video.
        private void AssignLogoVersion()
        {
            // Prepare starts loading the clip early so that Play in ShowIxneFenLogo can start
            // without waiting.
            LogoSplashVideo.clip = MobileLogo;
            LogoSplashVideo.Prepare();            
        }

        // Show IxneFen logo for the first time.
        private void ShowIxneFenLogo()
        {
            // LogoWasShown lives on GameManager and is set in HideLogoVideo, so the video plays
            // only the first time this scene starts.
            if (_gameManager.LogoWasShown)
            {
                StartMenu(LogoSplashVideo);
            }
            else
            {
                // The menu stays hidden while the video plays. StartMenu, reached through
                // loopPointReached or SkipWindows, turns it back on.
                MenuContainer.SetActive(false);

                LogoSplashVideo.Play();

                // The logo audio starts 0.6 seconds late, the value returned by
                // SelectLogosSoundDelay.
                AudioHelper.LaunchTheme("IxneFen_Logo_Audio", delaySoundTime: SelectLogosSoundDelay());

                // Lets SkipWindows cut the video short. This stays on through the headphones
                // notice until a skip or the notice timer turns it off.
                _gameManager.SkipEnabled = true;
            }
        }

        // Select logo audio delay.
        private float SelectLogosSoundDelay ()
        {
            // Mobile
            return 1f - 0.4f;
        }

        // Start menu.
        private void StartMenu(VideoPlayer logoVideo)
        {
            // Reached with the same VideoPlayer from loopPointReached, from SkipWindows or from
            // ShowIxneFenLogo, so this method must tolerate a video that has already stopped.
            HideLogoVideo(logoVideo);
            
            MenuContainer.SetActive(true);

            // The coroutine is only created here. ShowHeadphonesNotice starts it, and SkipWindows
            // treats a non-null value as a notice that can be skipped.
            _headphonesEnumerator = HideHeadphonesNotice();

            // Sets the synching setting to 0 each time the menu starts.
            Settings.SaveSynchingSetting(0);

            SetSection();
        }

        // Hide logo video.
        private void HideLogoVideo(VideoPlayer logoVideo)
        {
            _gameManager.LogoWasShown = true;

            // Hides the video's parent object, not only the player, so the whole logo container
            // disappears.
            logoVideo.transform.parent.gameObject.SetActive(false);
        }

        private void GetComponents()
        {
            _gameManager = FindObjectOfType<Game.GameManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _playersChecker = Finder.FindPlayersChecker();
            _securityKeyChecker = Finder.FindSecurityKeyChecker();
            _objectReference = FindObjectOfType<Game.ObjectReference>();
            
            _playerSaveManager = FindObjectOfType<Player.PlayerSaveManager>();
            
            // Called right after the lookups, during Awake, before Start shows anything.
            _gameManager.SetSceneOn();

            _loadScene = GetComponent<LoadScene>();
        }

        private void SetDispatchers()
        {
            // These events are static, so the handlers are removed in OnDestroy. Otherwise the
            // dispatcher would keep calling this component after the scene unloads.
            EventDispatcher.SkipActionEvent += SkipWindows;
            EventDispatcher.ConnectionEvent += ConnectionAccepted;
            EventDispatcher.NoConnectionEvent += ConnectionDeclined;
            
            EventDispatcher.ShowGuestEvent += HideUsernameShowGuest;
            
            // loopPointReached passes the finished VideoPlayer, which matches StartMenu's
            // parameter.
            LogoSplashVideo.loopPointReached += StartMenu;
        }

        private void SetExitButton()
        {
        }
        
        private void OnDestroy()
        {
            EventDispatcher.SkipActionEvent -= SkipWindows;
            EventDispatcher.ConnectionEvent -= ConnectionAccepted;
            EventDispatcher.NoConnectionEvent -= ConnectionDeclined;
            
            EventDispatcher.ShowGuestEvent -= HideUsernameShowGuest;
            
            LogoSplashVideo.loopPointReached -= StartMenu;
        }
        
        private void SetSection()
        {
            // ShowMenuElements saves the value 1, so once the menu has been reached the notice is
            // never shown again.
            if (AlreadySeenNotice())
            {
                ShowOnlyMenuElements();
            }
            else
            {
                ShowHeadphonesNotice();
            }
        }
        
        private static bool AlreadySeenNotice()
        {
            return Settings.GetPlayHeadphoneNotice() == 1;
        }
        
        //Update
        private void Update()
        {
            if (_inUsernameSection)
            {
                // An empty field disables the button. Any character enables it.
                AcceptBtnUsername.interactable = UsernameInput.text != "";

                if (AcceptBtnUsername.interactable)
                {
                    AudioHelper.ButtonEnableSounds(AcceptBtnUsername);
                    
                    // With a name typed, the colors button's left and right, the name input's down
                    // and the recover key's up all lead to accept. With the field empty, they lead
                    // back to the colors button and accept is unreachable.
                    ColorsBtnSelector.SelectRight = AcceptBtnSelector;
                    ColorsBtnSelector.SelectLeft = AcceptBtnSelector;
                    NameInputSelector.SelectDown = AcceptBtnSelector;
                    RecoverKeySelector.SelectUp = AcceptBtnSelector;

                    // While the color box is open, accept stays unselectable and silent even with
                    // a name typed.
                    AcceptBtnSelector.enabled = !_inColorsSection;
                    AcceptUsrnmSfx.IsActive = !_inColorsSection;
                }
                else
                {
                    AudioHelper.ButtonDisableSounds(AcceptBtnUsername);
                    
                    ColorsBtnSelector.SelectRight = null;
                    ColorsBtnSelector.SelectLeft = null;
                    NameInputSelector.SelectDown =  ColorsBtnSelector;
                    RecoverKeySelector.SelectUp = ColorsBtnSelector;

                    AcceptBtnSelector.enabled = false;
                    AcceptUsrnmSfx.IsActive = false;
                }

                SetAcceptTextUsername();
            }

            if (_inKeySection)
            {

                // Back is only checked while the recovery input sprite is inactive.
                if(!RecoveryInputSelectorSprite.activeSelf)
                {
                    CheckBackAction(GoBackFromRecovery);
                }
                
                // Same rule as for the username: the key accept button is enabled only for
                // non-empty text.
                AcceptBtnKey.interactable = SecurityKeyInput.text != "";
                
                if (AcceptBtnKey.interactable)
                {
                    AudioHelper.ButtonEnableSounds(AcceptBtnKey);
                }
                else
                {
                    AudioHelper.ButtonDisableSounds(AcceptBtnKey);
                }
                    
                SetAcceptTextSecurityKey();
            }

            if (_inColorsSection)
            {
                CheckBackAction(GoBackFromColors);
            }
        }

        private void CheckBackAction(System.Action BackAction)
        {
            // Keyboard input uses the Back binding. Every other input uses Close.
            if ((InputHandler.LastInputUsed == InputHandler.LastController.Keyboard) || (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard))
            {
                if (InputHandler.Back())
                {
                    BackAction();
                }
            }
            else
            {
                if (InputHandler.Close())
                {
                    BackAction();
                }
            }
        }
        
        private void SetAcceptTextUsername()
        {
            // IsInteractable reads the value Update just set, and also returns false if a parent
            // CanvasGroup blocks interaction.
            var isInteractable = AcceptBtnUsername.IsInteractable();
            
            AcceptTextEnabledUsername.SetActive(isInteractable);
            AcceptTextDisabledUsername.SetActive(!isInteractable);
        }

        private void SetAcceptTextSecurityKey()
        {
            var keyEntered = AcceptBtnKey.IsInteractable();
            
            AcceptTextEnabledKey.SetActive(keyEntered);
            AcceptTextDisabledKey.SetActive(!keyEntered);

            UpdateSecurityKeyControls(keyEntered);
        }

        /// <summary>
        /// Example: with a key typed, the input's up and down both go to accept, and the back
        /// button's left and right go to accept. With the field empty, the input goes to back in
        /// both directions, and back has no left or right neighbour.
        /// </summary>
        private void UpdateSecurityKeyControls(bool keyEntered)
        {
            AcceptKeyBtnSelector.enabled = keyEntered;

            KeyInputSelector.SelectUp = (keyEntered) ? AcceptKeyBtnSelector : BackKeyBtnSelector ;
            KeyInputSelector.SelectDown = KeyInputSelector.SelectUp;
            
            BackKeyBtnSelector.SelectLeft = (keyEntered) ? AcceptKeyBtnSelector : null;
            BackKeyBtnSelector.SelectRight = BackKeyBtnSelector.SelectLeft;
        }
        
        //Methods
        private void SkipWindows()
        {
            // SkipEnabled is true only during the logo video and the headphones wait.
            if (!_gameManager.SkipEnabled) return;

            // Stops the logo audio and video and calls StartMenu directly, which the natural end
            // of the video would otherwise do through loopPointReached.
            if (LogoSplashVideo.isPlaying)  // Skip Logo
            {
                AudioHelper.StopAudio("IxneFen_Logo_Audio");
                LogoSplashVideo.Stop();
                StartMenu(LogoSplashVideo);
            }
            else if (_headphonesEnumerator != null)  // Skip headphones
            {
                // Turning skip off first keeps a second press from running this branch again. The
                // notice then closes after 0.5 seconds instead of the normal 4 + 2.5.
                _gameManager.SkipEnabled = false;
                
                StopCoroutine(_headphonesEnumerator);

                FadeInBlack(0.5f);
            
                StartCoroutine(DisableNotice(0.5f));
            }
        }

        private void GoBackFromColors()
        {
            // These guards make a late back input do nothing once the section has already been
            // left.
            if (!_inColorsSection) return;

            CloseColorBox();
        }
        
        private void GoBackFromRecovery()
        {
            if (!_inKeySection) return;

            CloseEnterSecurityKeyWindow();
        }
        
        //Headphones notice
        private void ShowOnlyMenuElements()
        {
            // Path for a notice already seen: the next box is chosen at once, and the black fades
            // out over 2.25 seconds.
            HeadphonesNotice.SetActive(false);
            
            UsernameOrMainMenu();

            FadeOutBlack(2.25f);
        }

        private void ShowHeadphonesNotice()
        {
            // The notice stays visible while HideHeadphonesNotice counts down. FadeOutBlack here
            // reveals it.
            FadeOutBlack(2.25f);
            
            StartCoroutine(_headphonesEnumerator);
        }
        
        /// <summary>
        /// Timeline: the notice is shown for 4 seconds, black fades in over 2 seconds, and 2.5
        /// seconds after the fade starts the notice is hidden and the next box chosen, 6.5 seconds
        /// in all. It uses scaled Time.time.
        /// </summary>
        private IEnumerator HideHeadphonesNotice()
        {
            var startTime = Time.time;

            while (Time.time < startTime + 4f)
            {
                yield return null;
            }
            
            _gameManager.SkipEnabled = false;

            FadeInBlack(2f);
            
            StartCoroutine(DisableNotice(2.5f));
        }

        /// <summary>
        /// Waits waitTime seconds of scaled time, then hides the notice and moves on. Both the
        /// timer and the skip path end here.
        /// </summary>
        private IEnumerator DisableNotice(float waitTime)
        {
            var startTime = Time.time;

            while (Time.time < startTime + waitTime)
            {
                yield return null;
            }
            
            HeadphonesNotice.SetActive(false);
            
            UsernameOrMainMenu();
        }

        /// <summary>
        /// Called from outside this class. The menu is always hidden, but if a username is already
        /// set nothing else is shown.
        /// </summary>
        public void HideMenuShowUsername()
        {
            HideMenuElements();
            
            if (!_playerManager.UsernameSet)
            {
                SetHoverSelectedColor();

                _usernameSent = false;
                
                ShowUsernameBox();
            }
        }

        /// <summary>
        /// The closing fade-out runs after the branch. Each Fade call kills the running tween, so
        /// when a branch has already started its own fade, this 2 second fade replaces it.
        /// </summary>
        private void UsernameOrMainMenu()
        {
            if (!_playerManager.UsernameSet)
            {
                UsernameOrGuest();
            }
            else
            {
                ShowMenuElements();
            }
            
            FadeOutBlack(2f);
        }

        /// <summary>
        /// Connected players with no name get the username box. Players who are not connected get
        /// the guest box.
        /// </summary>
        private void UsernameOrGuest()
        {
            if (_playerManager.IsConnected)
            {
                SetHoverSelectedColor();

                _usernameSent = false;

                ShowUsernameBox();

                FadeOutBlack(2f);
            }
            else
            {
                ShowGuestBox();
            }
        }
        
        /// <summary>
        /// Reached from ShowGuestEvent and from a username submit that finds the connection gone.
        /// It fades to black, then swaps to the guest box after 0.75 seconds.
        /// </summary>
        private void HideUsernameShowGuest()
        {
            FadeInBlack(0.75f);
            
            StartCoroutine(DisableUsernameBoxOnNoConnection());
        }

        private void ShowGuestBox()
        {
            _inGuestSection = true;

            GuestSection.SetActive(true);

            FadeOutBlack(2f);
        }
        
        /// <summary>
        /// The button is made non-interactable so repeated clicks during the 0.75 second fade
        /// cannot create more guests.
        /// </summary>
        public void EnterAsGuest()
        {
            _playerManager.SetNewGuest();

            AcceptBtnGuest.interactable = false;

            FadeInBlack(0.75f);

            StartCoroutine(DisableGuestBox());
        }

        private IEnumerator DisableGuestBox()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            GuestSection.SetActive(false);

            _inGuestSection = false;
            
            ShowMenuElements();

            FadeOutBlack(2.25f);
        }

        // Show username Box
        public bool IsInUsername()
        {
            // True only in the username section with the color box closed and the name input
            // sprite inactive.
            return _inUsernameSection && !ColorsBox.activeSelf && !UsernameInputSelectorSprite.activeSelf;
        }
        
        private void ShowUsernameBox()
        {
            _inUsernameSection = true;

            UsernameSection.SetActive(true);
        }

        public void SubmitUsername()
        {
            // Without a connection, the submit falls back to the guest box instead of asking the
            // server.
            if (!_playerManager.IsConnected)
            {
                HideUsernameShowGuest();
            }
            else
            {
                // Ignored while a check is pending or while the color box is open. _usernameSent
                // is cleared in PlayerFromServerResult and when the username box is prepared
                // again.
                if(_usernameSent || _inColorsSection) return;

                _usernameSent = true;

                ShowLoading();

                GetPlayerFromServer(UsernameInput.text);
            }
        }

        private void GetPlayerFromServer(string localUsername)
        {
            // The check reports back only through the callback. PlayerFromServerResult then reads
            // UsernameExists from the checker.
            _playersChecker.CheckUserExists(localUsername, PlayerFromServerResult);
        }
        
        /// <summary>
        /// The connection is checked again because it may have dropped while the request was
        /// pending.
        /// </summary>
        private void PlayerFromServerResult()
        {
             HideLoading();
            
             if (!_playerManager.IsConnected)                                            //Check if the Application is still connected or not.
             {
                 HideUsernameShowGuest();
             }
             else
             {
                 if (_playersChecker.UsernameExists)                                     //If Username is already taken
                 {
                     // A taken name fades the error in and shakes it 5 units on x, each shake
                     // lasting 0.15 seconds and repeated 4 times.
                     ErrorMsgUsernameTxt.DOFade(1, 0.1f);

                     ErrorMsgUsername.transform.DOShakePosition(0.15f, new Vector3(5f, 0f, 0f), 7, 0, false, true).SetLoops(4);
                 }
                 else                                                                    //If Username is not taken
                 {
                     ErrorMsgUsernameTxt.DOFade(0, 0.4f);

                     // Only a new player starts with every PlayerPrefs key cleared; a taken name
                     // or a lost connection keeps them.
                     PlayerPrefs.DeleteAll();
                     
                     GetNameAndHideUsernameBox();
                 }
             }

             // Cleared on every outcome so the player can submit again.
             _usernameSent = false;
        }
        
        private void GetNameAndHideUsernameBox()
        {
            // ShowLoading and HideLoading run in the same frame around SetNewUsername, without
            // waiting between them.
            ShowLoading();

            _playerManager.SetNewUsername(UsernameInput.text);
            
            // Blocks a second accept during the 0.75 second fade before DisableUsernameBox hides
            // the section.
            AcceptBtnUsername.interactable = false;
            
            FadeInBlack(0.75f);
            
            HideLoading();
            
            StartCoroutine(DisableUsernameBox());
        }
        
        private IEnumerator DisableUsernameBox()
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            UsernameSection.SetActive(false);

            _inUsernameSection = false;
            
            ShowMenuElements();

            FadeOutBlack(2.25f);
        }

        /// <summary>
        /// Same as DisableUsernameBox, except it ends on the guest box instead of the menu.
        /// </summary>
        private IEnumerator DisableUsernameBoxOnNoConnection()
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }
            
            UsernameSection.SetActive(false);

            _inUsernameSection = false;

            ShowGuestBox();
            
            FadeOutBlack(2.25f);
        }

        //Menu
        private void ShowMenuElements()
        {
            
            // Guests see the localized guest label with color -1. Named players see their saved
            // name and color.
            if (_playerManager.IsGuest)
            {
                var guest = LocalizationManager.DictionaryLanguages["guest"];
                UsernameShower.SetUsername(guest, -1);
            }
            else
            {
                UsernameShower.SetUsername(_playerSaveManager.GetLocalUsername(), _playerSaveManager.GetPlayersColor());
            }
            
            MenuElements.SetActive(true);

            // Reaching the menu ends skipping and enables game input.
            _gameManager.SkipEnabled = false;
            _gameManager.InputEnabled = true;
            
            AudioHelper.LaunchTheme("MainMenu_Theme");
            
            // Saving 1 here makes AlreadySeenNotice true on later starts.
            Settings.SavePlayHeadphoneNotice(1);
            
            LineSelector.ShowSelector(0);

            InMainMenu = true;
            PopupExitManager.MainMenuVisible = true;
            SetPlusOption();
            
            // Sets the controller light to the main menu color.
            DualShockLightManager.SetDS4Light(MainMenu);
        }

        private void SetPlusOption()
        {
            // Nothing changes unless the plus mode is unlocked. A gameFinished value of 1 becomes
            // 2 and the glitch is turned off, so that branch runs once. The values 0 and 2 both
            // take the else branch.
            if (_playerSaveManager.GetPlusUnlocked())
            {
                if (PlayerPrefs.GetInt("gameFinished") == 1)
                {
                    PlayerPrefs.SetInt("gameFinished", 2);

                    ModePlusGlitchEffect.TurnOffGlitch();
                }
                else
                {
                    ModePlusGlitchEffect.SetFakeModePlusTextAsUnlocked();
                }
            }
        }
        
        private void HideMenuElements()
        {
            MenuElements.SetActive(false);
            
            _gameManager.InputEnabled = false;

            AudioHelper.StopAudio("MainMenu_Theme");
        }

        private void SetPlay()
        {
            PlayBtn.Select();
        }

        //Blacks

        public void FadeInBlack(float time)
        {
            // While the black image is covering the screen it catches raycasts, which blocks
            // clicks. DOKill stops any fade in progress, so the new tween starts from the current
            // alpha.
            BlackOpacity.raycastTarget = true;
            
            BlackOpacity.DOKill();
            
            BlackOpacity.DOFade(1, time);
        }

        public void FadeOutBlack(float time)
        {
            // Raycasts are released at the start of the fade, so the UI underneath can be clicked
            // before the black has fully cleared.
            BlackOpacity.raycastTarget = false;
            
            BlackOpacity.DOKill();
            
            BlackOpacity.DOFade(0, time);
        }

        //Color selection sprite
        private void SetHoverSelectedColor()
        {
            // Default marker position on blue, which is color 1.
            HoverSelectedColor.position = CBlue.position;
        }

        //Color boxes
        public void OpenColorBox()
        {
            // The flag is set before the controls are switched off, so from the next frame Update
            // keeps accept unselectable.
            _inColorsSection = true;
            
            SwitchUsernameButtonsState(false);
            
            ColorsBox.SetActive(true);
            EventDispatcher.OnMouseDeselect();
            
            FirstColorSelected.enabled = true;
            FirstColorSelected.SelectExternal();
            ColorsBoxAnimator.Play("colorwindow_open");
        }

        public void CloseColorBox(bool enableColorsButton = true)
        {
            // The flag is cleared even when the box is not open. Callers such as
            // OpenEnterSecurityKeyWindow rely on the early return to skip the sound and the
            // animation.
            _inColorsSection = false;
            
            if(!ColorsBox.activeSelf) return;
            
            EventDispatcher.OnMouseDeselect();
            
            AudioHelper.LaunchTheme("Cancel_Action");
            
            FirstColorSelected.enabled = false;
            // The colors button stays off during the close animation. After 0.5 seconds,
            // SwitchUsernameButtonsState in DisableColorBox turns it back on.
            ColorsBoxBtn.interactable = false;
            ColorsBoxAnimator.Play("colorwindow_close");

            StartCoroutine(DisableColorBox(enableColorsButton));
        }

        private IEnumerator DisableColorBox(bool enableColorsButton = true)
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }
            
            SwitchUsernameButtonsState(true);
            
            ColorsBox.SetActive(false);
            
            // When enableColorsButton is false, the box closes without giving the selection back
            // to the colors button.
            if(!enableColorsButton) yield break;
            
            ColorsBtnSelector.enabled = true;
            ColorsBtnSelector.SelectExternal();
        }

        /// <summary>
        /// Switches the name input, recover key and colors controls together. The accept button is
        /// left out because Update drives it from _inColorsSection.
        /// </summary>
        private void SwitchUsernameButtonsState(bool state)
        {
            AcceptUsrnmImg.raycastTarget = state;
            AcceptUsrnmSfx.IsActive = state;
            NameInputSelector.enabled = state;
            NameInputImg.raycastTarget = state;
            NameInputSfx.IsActive = state;
            RecoverKeySelector.enabled = state;
            RecoverKeyImg.raycastTarget = state;
            RecoverKeySfx.IsActive = state;
            
            ColorsBoxBtn.interactable = state;
            ColorsBtnSelector.enabled = state;
            ColorsSfx.IsActive = state;
        }
     
        public void SelectPlayersColor(int selectedColor)
        {
            SetDisableAllColorsButtons();
            
            // Example: 3 moves the marker to CLightBlue, tints the button and text light blue,
            // stores 3 and marks ColorsButtons[2]. Values outside 1 to 10 match no case but are
            // still stored and used as an index.
            switch (selectedColor)
            {
                case 1:
                    HoverSelectedColor.position = CBlue.position;

                    BtnColors.color = PlayerColors.Blue;
                    InputNameTxt.color = PlayerColors.Blue;
                    break;
                
                case 2:
                    HoverSelectedColor.position = CRed.position;

                    BtnColors.color = PlayerColors.Red;
                    InputNameTxt.color = PlayerColors.Red;
                    break;
                
                case 3:
                    HoverSelectedColor.position = CLightBlue.position;

                    BtnColors.color = PlayerColors.LightBlue;
                    InputNameTxt.color = PlayerColors.LightBlue;
                    break;
                
                case 4:
                    HoverSelectedColor.position = COrange.position;

                    BtnColors.color = PlayerColors.Orange;
                    InputNameTxt.color = PlayerColors.Orange;
                    break;
                
                case 5:
                    HoverSelectedColor.position = CPurple.position;

                    BtnColors.color = PlayerColors.Purple;
                    InputNameTxt.color = PlayerColors.Purple;
                    break;
                
                case 6:
                    HoverSelectedColor.position = CYellow.position;

                    BtnColors.color = PlayerColors.Yellow;
                    InputNameTxt.color = PlayerColors.Yellow;
                    break;
                
                case 7:
                    HoverSelectedColor.position = CPink.position;

                    BtnColors.color = PlayerColors.Pink;
                    InputNameTxt.color = PlayerColors.Pink;
                    break;
                
                case 8:
                    HoverSelectedColor.position = CGreen.position;

                    BtnColors.color = PlayerColors.Green;
                    InputNameTxt.color = PlayerColors.Green;
                    break;
                
                case 9:
                    HoverSelectedColor.position = CLightPink.position;

                    BtnColors.color = PlayerColors.LightPink;
                    InputNameTxt.color = PlayerColors.LightPink;
                    break;
                
                case 10:
                    HoverSelectedColor.position = CGreenBlue.position;

                    BtnColors.color = PlayerColors.BlueGreen;
                    InputNameTxt.color = PlayerColors.BlueGreen;
                    break;
            }
            
            _playerManager.SetSelectedColor(selectedColor);
            // This assumes ColorsButtons is in the same order as the color numbers, so color n is
            // at index n-1.
            SetEnableColorButton(selectedColor-1);
        }

        private void SetDisableAllColorsButtons()
        {
            for (var i = 0; i < ColorsButtons.Count; i++)
            {
                // Selectable.colors is a ColorBlock struct, so it is copied, edited and assigned
                // back. Only the disabledColor entry is changed.
                var colors = ColorsButtons[i].colors;
                colors.disabledColor = ColorButtons.Disabled;

                ColorsButtons[i].colors = colors;
            }
        }

        private void SetEnableColorButton(int index)
        {
            var colors = ColorsButtons[index].colors;
            colors.disabledColor = Enabled;
                
            ColorsButtons[index].colors = colors;
        }

        /// <summary>
        /// The key flag is set at once, so Update starts managing the key controls while the screen
        /// fades. The username section is swapped out 0.75 seconds later.
        /// </summary>
        public void OpenEnterSecurityKeyWindow()
        {
            FadeInBlack(0.75f);

            _inKeySection = true;
            
            CloseColorBox();
            StartCoroutine(DisableUsernameWindow());
        }
        
        public void CloseEnterSecurityKeyWindow()
        {
            FadeInBlack(0.75f);
            
            // The key flag is cleared at once. The username flag comes back only after the 0.75
            // second wait in DisableEnterSecurityKeyWindow.
            _inKeySection = false;
            
            StartCoroutine(DisableEnterSecurityKeyWindow());
        }
        
        private IEnumerator DisableUsernameWindow()
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            UsernameSection.SetActive(false);

            _inUsernameSection = false;

            EnterSecurityKeySection.SetActive(true);
            
            FadeOutBlack(2.25f);
        }

        private IEnumerator DisableEnterSecurityKeyWindow()
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            UsernameSection.SetActive(true);

            _inUsernameSection = true;

            EnterSecurityKeySection.SetActive(false);
            
            FadeOutBlack(2.25f);
        }
       
        public void SubmitSecurityKey()
        {
            // The flag is set before the popup is requested, so ConnectionAccepted or
            // ConnectionDeclined can recognise this submit as the source.
            _keySubmitted = true;
            _playerSaveManager.GetConnectionPopup();
        }

        private void ConnectionAccepted()
        {
            // Other connection checks of the menu (ranking, sign-up, share) are not answered here.
            if (!_keySubmitted) return;
            // The flag is consumed, so each submit is answered by only one connection event.
            _keySubmitted = false;
            // The coroutine reads the key text at the moment the connection is accepted.
            StartCoroutine(GetSecurityKeyFromServer(SecurityKeyInput.text));
        }

        private void ConnectionDeclined()
        {
            if (!_keySubmitted) return;
            _keySubmitted = false;
            // Reports the lost connection with a popup, and the key box stays open.
            PopupNotificationManager.ShowPopup(ErrNoConnection, false, false);
        }

        private IEnumerator GetSecurityKeyFromServer(string securityKey)
        {
            ShowLoading();
            
            // The checker answers by setting flags. WaitUntil polls FinishedPetition every frame,
            // and the loading indicator stays up until it is true.
            _securityKeyChecker.CheckIfKeyExists(securityKey);

            yield return new WaitUntil(() => _securityKeyChecker.FinishedPetition);
            
            HideLoading();
            
            if (!_securityKeyChecker.KeyExists)
            {
                // Same error fade and shake as for a taken username.
                ErrorMsgKeyTxt.DOFade(1, 0.1f);

                ErrorMsgKey.transform.DOShakePosition(0.15f, new Vector3(5f, 0f, 0f), 7, 0, false, true).SetLoops(4);
            }
            else
            {
                ErrorMsgKeyTxt.DOFade(0, 0.4f);
                
                // The data recovered from the server is passed straight on to be saved under the
                // submitted key.
                GetDataAndHideKeyBox(_securityKeyChecker.GetUsername(),
                                     _securityKeyChecker.GetHighscore(),
                                     _securityKeyChecker.GetSaveData(),
                                     _securityKeyChecker.GetThemeData(),
                                     securityKey);

                // Only runs for an existing key, on the themes file just recovered.
                _playerManager.SetShowSelectorOn(true);
            }
        }

        private void GetDataAndHideKeyBox(string username, int highscore, string savedata, string themedata, string securityKey)
        {
            // The save and theme data are written to temporary files before the key is stored on
            // the player.
            _playerSaveManager.WriteTempSaveFile(savedata, username, highscore, securityKey);
            _playerSaveManager.WriteTempThemeFile(themedata);
            
            _playerManager.SetSecurityKey(securityKey);
            
            // Blocks another accept during the 0.75 second fade before the key box is hidden.
            AcceptBtnKey.interactable = false;
            
            FadeInBlack(0.75f);
            
            StartCoroutine(DisableKeyBox());
        }

        private IEnumerator DisableKeyBox()
        {
            var startTime = Time.time;
            
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            EnterSecurityKeySection.SetActive(false);

            _inKeySection = false;
            
            ShowMenuElements();

            FadeOutBlack(2.25f);
        }
        
        private void ShowLoading()
        {
            // ShowLoading activates the loading canvas, but HideLoading only calls
            // LoadingServerManager and leaves the canvas active.
            _objectReference.LoadingCanvas.SetActive(true);
            _objectReference.LoadingServerManager.ShowLoading();
        }

        private void HideLoading()
        {
            _objectReference.LoadingServerManager.HideLoading();
        }

        public void SelectOptionsWindow()
        {
            // Touch interfaces open the alternative options window. All other inputs open the
            // standard one.
            if (PlatformUtils.IsTouchInterface)
            {
                OptionsManagerAlt.OpenWindow();
            }else
            {
                OptionsManager.OpenWindow();
            }

        }
    }
}
