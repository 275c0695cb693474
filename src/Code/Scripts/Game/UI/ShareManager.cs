/*
 * Shares a tweet with the finished game's screenshot through the Twity client, and links or
 * unlinks the account from the main menu. ShareOnSocialMedia starts a connection check, and the
 * answer comes back through ConnectionAccepted or ConnectionDeclined. With no stored account, a
 * request token is fetched, the authorize page is opened and a PIN popup is shown; ShareContent
 * then trades the PIN for access tokens, which are saved in PlayerPrefs. With an account stored,
 * the Sonar scene uploads the capture and posts a status carrying the returned media id, while the
 * menu clears the account instead. The flags _isSharing, _isAuthorizing and _isCheckingConnection
 * keep these steps from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlmostEngine.Screenshot;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game;
using Game.UI;
using Menus;
using Player;
using TMPro;
using Twity;
using Twity.DataModels.Core;
using UnityEngine;
using UnityEngine.UI;
using Tweet = Twity.DataModels.Core.Tweet;
using UploadMedia = Twity.DataModels.Core.UploadMedia;

namespace Code.Scripts.Game.UI
{
    public class ShareManager : MonoBehaviour
    {
        /// <summary>
        /// Config
        /// </summary>
        [Header("Twitter Config")]
        public string DeveloperKey;
        public string DeveloperSecret;
        public GameObject PinPopup;
        public Animator PinPopupAnimator;
        public TextMeshProUGUI ErrorMsg;
        public TMP_InputField PinInputField;
        public PopupManager PopupNotificationManager;
        public GameObject CanvasPinMainMenu;
        public GameObject AcceptTextEnabledTwitter;
        public GameObject AcceptTextDisabledTwitter;
        public TextMeshProUGUI TwitterBtnTxt;
        public Button AcceptBtnTwtr;
        public UIOptionSelectorBase TwitterOptionsButton;
        public UIOptionSelectorBase PinInputFieldSelector;
        public UIOptionSelectorBase AcceptBtnSelector;
        public UIOptionSelectorBase BackBtnSelector;
        public OptionsManagerAlt OptionsPanel;
        /// <summary>
        /// Flags 
        /// </summary>
        private bool _isSharing;
        /// <summary>
        /// Set in ConnectionAccepted, and cleared when the request-token answer arrives, when
        /// stored tokens are reused, or when an unlink or a failure ends the attempt.
        /// </summary>
        private bool _isAuthorizing;
        /// <summary>
        /// True from the moment the PIN popup opens until ClosePopup hides it. Update does nothing
        /// while it is false.
        /// </summary>
        private bool _popupShowing;
        /// <summary>
        /// True only between ShareOnSocialMedia and the connection answer, so connection events
        /// that some other caller asked for are ignored here.
        /// </summary>
        private bool _isCheckingConnection;
        /// <summary>
        /// Private vars
        /// </summary>
        private string _twitterUrlAuth;
        private ScreenshotManager _screenshotManager;
        private PlayerManager _playerManager;
        private GameManager _gameManager;
        private PlayerSaveManager _playerSaveManager;
        private ObjectReference _objectReference;
        /// <summary>
        /// Holds either the PIN the player typed or the one stored in PlayerPrefs.
        /// </summary>
        private string _tempPin;
        /// <summary>
        /// Built only in SonarScene, in Start, and sent as the status text after the media upload.
        /// </summary>
        private string _textToTweet;
        private UIOptionSelectorBase _shareButtonBase;
        private Button _shareButton;
        private Image _shareImage;

        private void Start()
        {
            EventDispatcher.ConnectionEvent += ConnectionAccepted;
            EventDispatcher.NoConnectionEvent += ConnectionDeclined;
            // These three components are read from this same GameObject. The share button is made
            // usable here and turned off again after every status-post attempt.
            _shareButtonBase = GetComponent<UIOptionSelectorBase>();
            _shareButton = GetComponent<Button>();
            _shareImage = GetComponent<Image>();
            _shareButtonBase.IgnoreClick = false;
            _shareButton.interactable = true;
            _screenshotManager = FindObjectOfType<ScreenshotManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _gameManager = FindObjectOfType<GameManager>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            _objectReference = FindObjectOfType<ObjectReference>();
            // The tweet text is built once, from the score and theme name available when Start
            // runs.
            if (_gameManager.OnScene == "SonarScene")
            {
                BuildTextToTweet();
            }

            // The serialized key and secret go into the static Oauth class, which the Client
            // requests below read.
            Oauth.consumerKey = DeveloperKey;
            Oauth.consumerSecret = DeveloperSecret;
        }

        private void OnDestroy()
        {
            EventDispatcher.ConnectionEvent -= ConnectionAccepted;
            EventDispatcher.NoConnectionEvent -= ConnectionDeclined;
        }

        /// <summary>
        /// In Default mode the text reads first part, score, second part, level name, last part;
        /// with score 1200 and level "X" that is tweetFirstPartDefault + "1200" +
        /// tweetScndPartDefault + "X" + tweetLastPart. Other modes keep that order when
        /// CurrentActiveLanguage is 5, adding tweetScndPartPlus before the last part. Any other
        /// language puts the level name first and appends the score plus the localized "points"
        /// word.
        /// </summary>
        private void BuildTextToTweet()
        {
            int tempScore = _playerManager.Score;
            string currentLevelName = _objectReference.OfficialThemeName.text;
            if (_gameManager.GetModePlaying() == "Default")
            {
                _textToTweet = LocalizationManager.DictionaryLanguages["tweetFirstPartDefault"] 
                               + tempScore 
                               + LocalizationManager.DictionaryLanguages["tweetScndPartDefault"] 
                               + currentLevelName 
                               + LocalizationManager.DictionaryLanguages["tweetLastPart"];
            }
            else
            {
                if (_gameManager.CurrentActiveLanguage == 5)
                {
                    _textToTweet = LocalizationManager.DictionaryLanguages["tweetFirstPartDefault"] 
                                   + tempScore 
                                   + LocalizationManager.DictionaryLanguages["tweetScndPartDefault"] 
                                   + currentLevelName 
                                   + LocalizationManager.DictionaryLanguages["tweetScndPartPlus"]
                                   + LocalizationManager.DictionaryLanguages["tweetLastPart"];
                }
                else
                {
                    _textToTweet = LocalizationManager.DictionaryLanguages["tweetFirstPartPlus"] 
                                   + currentLevelName 
                                   + LocalizationManager.DictionaryLanguages["tweetScndPartPlus"] + " " 
                                   + tempScore
                                   + " " + LocalizationManager.DictionaryLanguages["points"] 
                                   + LocalizationManager.DictionaryLanguages["tweetLastPart"];

                }

            }
        }
        
        /// <summary>
        /// Accept becomes usable for any non-empty input, even though ShareContent still rejects
        /// PINs under seven characters. Navigation is rewired so the Back button and the input
        /// field lead to Accept only while it is usable. Otherwise the input field points at Back
        /// and Back has no left or right target.
        /// </summary>
        private void Update()
        {
            if(!_popupShowing) return;
            
            AcceptBtnTwtr.interactable = PinInputField.text != "";
            if (AcceptBtnTwtr.interactable)
            {
                AudioHelper.ButtonEnableSounds(AcceptBtnTwtr);
                BackBtnSelector.SelectRight = AcceptBtnSelector;
                BackBtnSelector.SelectLeft = AcceptBtnSelector;
                PinInputFieldSelector.SelectUp = AcceptBtnSelector;
                PinInputFieldSelector.SelectDown = AcceptBtnSelector;
                AcceptBtnSelector.enabled = true;
            }
            else
            {
                AudioHelper.ButtonDisableSounds(AcceptBtnTwtr);
                BackBtnSelector.SelectRight = null;
                BackBtnSelector.SelectLeft = null;
                PinInputFieldSelector.SelectUp = BackBtnSelector;
                PinInputFieldSelector.SelectDown = BackBtnSelector;
                AcceptBtnSelector.enabled = false;
            }
            
            SetAcceptTextTwitter();
        }

        private void SetAcceptTextTwitter()
        {
            // IsInteractable also accounts for enclosing CanvasGroups, so the shown text follows
            // what the player can actually press.
            bool acceptIsInteractable = AcceptBtnTwtr.IsInteractable();
            AcceptTextEnabledTwitter.SetActive(acceptIsInteractable);
            AcceptTextDisabledTwitter.SetActive(!acceptIsInteractable);
        }

        /// <summary>
        /// Shows the loading overlay and asks PlayerSaveManager for a connection check. Everything
        /// after this runs from the connection event handlers.
        /// </summary>
        public void ShareOnSocialMedia()
        {
            _isCheckingConnection = true;
            _objectReference.LoadingCanvas.SetActive(true);
            _objectReference.LoadingServerManager.ShowLoading();
            _playerSaveManager.GetConnectionPopup();
        }

        /// <summary>
        /// A too-short PIN leaves _isSharing set in ShareContent. Clearing it here is what lets the
        /// player try again.
        /// </summary>
        public void ResetInputMsg()
        {
            ErrorMsg.DOFade(0, 0.4f);
            _isSharing = false;
        }
        
        /// <summary>
        /// On failure, the saved PIN is set to "forbidden", which makes ShareContentWithoutPin
        /// refuse later. On success, the authorize URL set by the request-token step is opened in
        /// the browser and the PIN popup is shown with its input focused. In the main menu, the
        /// Twitter options button is also disabled until ClosePopup turns it back on.
        /// </summary>
        private void RequestTokenCallback(bool success)
        {
            if (!success)
            {
                Debug.LogWarning("User hasn't authorized Sonar Beat");
                _isAuthorizing = false;
                ShowConnectionError();

                PlayerPrefs.SetString("twitterPlayerPin", "forbidden");
                return;
            }
            
            if (_gameManager.OnScene == "MainMenu")
            {
                CanvasPinMainMenu.SetActive(true);
            }
                
            _twitterUrlAuth = Oauth.authorizeURL;
            Application.OpenURL(_twitterUrlAuth);
            
            if (_gameManager.OnScene == "MainMenu")
            {
                TwitterOptionsButton.PointerExit();
                TwitterOptionsButton.enabled = false;
                OptionsPanel.Twitter = true;
            }
            
            PinPopup.SetActive(true);
                
            PinInputFieldSelector.SelectExternal();
            PinInputField.Select();

            _isAuthorizing = false;
            _objectReference.LoadingServerManager.HideLoading();
            // From here on, Update manages the Accept button while the player types.
            _popupShowing = true;
        }

        /// <summary>
        /// Acts only when no account is stored (twitterAuthorized is 0). _isSharing blocks repeated
        /// presses and stays set until a callback or ResetInputMsg clears it.
        /// </summary>
        public void ShareContent()
        {
            if (_isSharing)
            {
                return;
            }
            _isSharing = true;
            
            if (PlayerPrefs.GetInt("twitterAuthorized") == 0)
            {
                _tempPin = PinInputField.text;
                // Any PIN under seven characters, empty included, only fades in the error;
                // "123456" is rejected without a request.
                if (PinInputField.text.Length == 0 || PinInputField.text.Length < 7)
                {
                    ErrorMsg.DOFade(1, 0.6f);
                    return;
                }
                if (_tempPin != "")
                {
                    
                    if (_gameManager.OnScene == "MainMenu")
                    {
                        _objectReference.LoadingCanvas.SetActive(true);
                        _objectReference.LoadingServerManager.ShowLoading();
                    }
                    GenerateAccessToken();
                }
            }
        }

        /// <summary>
        /// Reuses a linked account without a PIN. It stops if the saved PIN is empty or
        /// "forbidden", and otherwise restores the saved tokens and goes straight to the media
        /// upload.
        /// </summary>
        private void ShareContentWithoutPin()
        {
            string playerPinSave = PlayerPrefs.GetString("twitterPlayerPin");
            if (playerPinSave == "forbidden" || playerPinSave == "")
            {
                Debug.Log("No pin found " + playerPinSave);
                return;
            }

            _tempPin = PlayerPrefs.GetString("twitterPlayerPin");
            SetOauthTokens();
            UploadMedia();
        }

        /// <summary>
        /// Copies the saved access tokens into Oauth only when both are non-empty. Otherwise Oauth
        /// keeps the values it already had.
        /// </summary>
        private static void SetOauthTokens()
        {
            string oauthToken = PlayerPrefs.GetString("oauthToken");
            string oauthTokenSecret = PlayerPrefs.GetString("oauthTokenSecret");

            if (oauthToken == "" || oauthTokenSecret == "") return;
            
            Oauth.accessToken = oauthToken;
            Oauth.accessTokenSecret = oauthTokenSecret;
        }
        
        private void GenerateAccessToken()
        {
            StartCoroutine(Client.GenerateAccessToken(_tempPin, AccessTokenCallback));
        }

        /// <summary>
        /// On success, the authorized flag, PIN, tokens and screen name are saved and the popup is
        /// closed. The Sonar scene then goes on to upload, while the menu shows the account name on
        /// the button. On failure, all three flags are reset, a wrong-PIN popup is shown and the
        /// saved PIN is marked "forbidden".
        /// </summary>
        private void AccessTokenCallback(bool success)
        {
            if (success)
            {
                PlayerPrefs.SetInt("twitterAuthorized", 1);
                PlayerPrefs.SetString("twitterPlayerPin", _tempPin);
                PlayerPrefs.SetString("oauthToken", Oauth.accessToken);
                PlayerPrefs.SetString("oauthTokenSecret", Oauth.accessTokenSecret);
                InterruptShare();
                PlayerPrefs.SetString("twitterUser", Client.screenName);
                
                if (_gameManager.OnScene == "SonarScene")
                {
                    UploadMedia();
                }
                else
                {
                    TwitterBtnTxt.text = Texts.ClearTwitter + ": @" + PlayerPrefs.GetString("twitterUser");
                    _objectReference.LoadingServerManager.HideLoading();
                }


            }
            else
            {
                _isSharing = _isAuthorizing = _isCheckingConnection = false;
                InterruptShare();
                _objectReference.LoadingServerManager.HideLoading();
                PopupNotificationManager.ShowPopup(Popups.Texts.ErrWrongPin, false, _gameManager.OnScene == "SonarScene");
                PlayerPrefs.SetString("twitterPlayerPin", "forbidden");
            }
            
        }

        private void UploadMedia()
        {
            _objectReference.LoadingCanvas.SetActive(true);
            _objectReference.LoadingServerManager.ShowLoading();
            // Reads the finished game's capture (GameManager.CaptureFinishedGame), so it must
            // already be on disk. The image is sent as base64 in media_data.
            string base64Image = System.Convert.ToBase64String(File.ReadAllBytes(_gameManager.LastCapturedImage));
            // Sharing takes two requests: this upload returns a media id, which
            // MediaUploadCallback attaches to the status post.
            Dictionary<string, string> parameters = new Dictionary<string, string>() { { "media_data", base64Image } };
            StartCoroutine(Client.Post("media/upload", parameters, MediaUploadCallback));
        }

        private void MediaUploadCallback(bool success, string response)
        {
            if (success)
            {
                UploadMedia uploadedMedia = JsonUtility.FromJson<UploadMedia>(response);
                // The numeric media id is sent as a string in media_ids, together with the
                // prebuilt tweet text.
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "media_ids", uploadedMedia.media_id.ToString() }, { "status", _textToTweet } };
                StartCoroutine(Client.Post("statuses/update", parameters, StatusesUpdateCallback));
            }
            else
            {
                // A failed upload hides the loading indicator, tells the player and lets the share
                // be tried again.
                Debug.Log("Error uploading image: " + response);
                ShowConnectionError();
                _isSharing = false;
            }
        }

        /// <summary>
        /// On success, the screen name from the response is saved and the achievement is unlocked,
        /// once only because of the ThatsWhatFriendsAreFor PlayerPrefs flag. Either way, the share
        /// button is dimmed to 0.4 alpha and ignores clicks afterwards, the capture file is deleted
        /// and _isSharing is cleared.
        /// </summary>
        private void StatusesUpdateCallback(bool success, string response)
        {
            if (success)
            {
                _objectReference.LoadingServerManager.HideLoading();
                Tweet updatedStatus = JsonUtility.FromJson<Tweet>(response);
                PlayerPrefs.SetString("twitterUser", updatedStatus.user.screen_name);
                PopupNotificationManager.ShowPopup(Popups.Texts.TweetSent + " @" + updatedStatus.user.screen_name + "!", true, _gameManager.OnScene == "SonarScene");
                
                if (PlayerPrefs.GetInt("ThatsWhatFriendsAreFor") == 0)
                {
                    AchievementsManager.UnlockAchievement("FriendsFor");
                    PlayerPrefs.SetInt("ThatsWhatFriendsAreFor", 1);
                    AchievementsManager.AddNewAchievementCompleted();
                }
                
                Debug.Log("Tweet: " + updatedStatus.text);
            }
            else
            {
                Debug.Log(response);
                ShowConnectionError();
            }
            _shareButton.interactable = false;
            _shareButtonBase.IgnoreClick = true;
            _shareImage.DOFade(0.4f, 0.5f);
            ClearSaveFolder();
            _isSharing = false;
        }

        /// <summary>
        /// Starts the close animation, clears the error and the input, and leaves hiding the popup
        /// to ClosePopup.
        /// </summary>
        public void InterruptShare()
        {
            PinPopupAnimator.Play("pin_close");
            ErrorMsg.DOFade(0, 0.4f);
            PinInputField.text = "";
            
            StartCoroutine(ClosePopup());
        }
        
        /// <summary>
        /// Waits one second of Time.time, which follows Time.timeScale, before hiding the popup.
        /// _popupShowing stays true until then, so Update keeps running during the close animation.
        /// </summary>
        private IEnumerator ClosePopup()
        {
            if (_gameManager.OnScene == "MainMenu")
            {
                OptionsPanel.Twitter = false;
            }
            float startTime = Time.time;
            while (Time.time < startTime + 1f)
            {
                yield return null;
            }
            _popupShowing = false;
            PinPopup.SetActive(false);

            if (_gameManager.OnScene == "MainMenu")
            {
                TwitterOptionsButton.enabled = true;
                TwitterOptionsButton.SelectExternal();
            }
        }

        /// <summary>
        /// Returns early unless this manager asked for the check, or while an authorization is
        /// already running. The main menu then links or unlinks the account, and other scenes
        /// authorize or reuse stored tokens.
        /// </summary>
        private void ConnectionAccepted()
        {
            if (!_isCheckingConnection)
            {
                return;
            }
            if (_isAuthorizing)
            {
                return;
            }
            _isAuthorizing = true;

            if (_gameManager.OnScene == "MainMenu")
            {
                ManageConnectionMenu();
            }
            else
            {
                ManageConnectionSonar();
            }
            
            _isCheckingConnection = false;
        }

        /// <summary>
        /// The menu button acts as a toggle: with no account it starts authorization, and with one
        /// it clears the account.
        /// </summary>
        private void ManageConnectionMenu()
        {
            if (PlayerPrefs.GetInt("twitterAuthorized") == 0)
            {
                StartCoroutine(Client.GenerateRequestToken(RequestTokenCallback));
            }
            else
            {
                ClearTwitterData();
            }
        }
        
        private void ManageConnectionSonar()
        {
            if (PlayerPrefs.GetInt("twitterAuthorized") == 0)
            {
                StartCoroutine(Client.GenerateRequestToken(RequestTokenCallback));
            }
            else
            {
                // The stored tokens need no request token, so nothing is left pending.
                _isAuthorizing = false;
                ShareContentWithoutPin();
            }
        }
        
        
        /// <summary>
        /// Handles a failed check only if this manager asked for it. _isAuthorizing is not touched
        /// here.
        /// </summary>
        private void ConnectionDeclined()
        {
            if (!_isCheckingConnection)
            {
                return;
            }

            _isCheckingConnection = false;
            ShowConnectionError();
        }

        /// <summary>
        /// Takes the loading overlay down and tells the player to check the connection.
        /// </summary>
        private void ShowConnectionError()
        {
            _objectReference.LoadingServerManager.HideLoading();
            PopupNotificationManager.ShowPopup(Popups.Texts.ErrNoConnection, false, _gameManager.OnScene == "SonarScene");
        }

        /// <summary>
        /// Only the authorized flag and the user name are reset. The saved PIN and tokens stay in
        /// PlayerPrefs, but with the flag at 0 the next connection starts a fresh authorization.
        /// </summary>
        private void ClearTwitterData()
        {
            TwitterBtnTxt.text = Texts.ConnectTwitter;
            PlayerPrefs.SetInt("twitterAuthorized", 0);
            PlayerPrefs.SetString("twitterUser", "");
            _isAuthorizing = false;
            _objectReference.LoadingServerManager.HideLoading();
        }

        /// <summary>
        /// Deletes the last capture file whenever its path is non-empty.
        /// </summary>
        public void ClearSaveFolder()
        {
            if (_gameManager.LastCapturedImage != "")
            {
                File.Delete(_gameManager.LastCapturedImage);
            }
        }
    }
    
}
