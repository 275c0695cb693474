/*
 * Drives the theme selection screen that opens from the main menu. It fades a black overlay in,
 * swaps the menu for a paged scroll of twelve themes, fills each page with saved highscore, star
 * and lock state, and plays a demo song for the page shown. Progress comes in through
 * PlayerSaveManager strings and PlayerPrefs keys such as ShowUnlocked, ShowTheme and ThemeIsNew,
 * and goes out through LevelOn before SynchScene is loaded. A newly unlocked theme is shown as a
 * timed chain of coroutines: its page is relocked, then the padlock shakes and explodes, then
 * input is unblocked. Most coroutines wait on Time.time for the length of the DOTween fade before
 * them, so the visible swaps happen while the screen is black.
 */
using System.Collections;
using System.Text;
using Audio_SFX;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game;
using Game.UI;
using Menus.Buttons;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using Rewired.UI.ControlMapper;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace Menus
{
    /// <summary>
    /// Twelve themes are wired as twelve numbered fields per element kind. Page index i maps to the
    /// field ending in i+1, and every switch below handles only indices 0 to 11, so any other index
    /// falls through with no effect.
    /// </summary>
    public class ThemeSelectorManager : MonoBehaviour
    {
        /// <summary>
        /// When true, SetThemesInfo leaves locked pages looking unlocked and SetPlayBtn returns
        /// without touching the play button, so every page can be started; the save data itself is
        /// not changed.
        /// </summary>
        public bool                                   UnlockAll = false;
        /// <summary>
        /// Its IsActive flag follows the play button's lock state, and its EffectToLaunchOnClick
        /// plays when a level starts.
        /// </summary>
        public Audio_SFX.SoundEffect                 PlaySoundEffectScript;
        /// <summary>
        /// Its InMainMenu flag is cleared while the selector shows and set again on return.
        /// </summary>
        public MainMenuShower                       MainMenuShower;
        public GameObject                           ThemeSelectorScreen;
        /// <summary>
        /// Main menu content, hidden while the selector is shown and reactivated by
        /// HideSelectorScreen.
        /// </summary>
        public GameObject                           MenuElements;
        /// <summary>
        /// Full-screen overlay faded to opaque before every screen swap and back to clear
        /// afterwards. raycastTarget is set true while it darkens, so clicks underneath are
        /// swallowed, and set false once it starts clearing.
        /// </summary>
        public Image                                BlackOpacity;
        public Image                                PlayBtnArea;
        public Button                               PlayBtn;
        public PlayGame                             PlayGame;
        /// <summary>
        /// Paged scroll of theme pages. CurrentPage is the index used for playing, padlock shaking
        /// and light colour, and startingPage is set before the screen is shown.
        /// </summary>
        public ScrollSnapRect                       ScrollSnapRect;
        /// <summary>
        /// Told that the main menu is visible again once the selector has been hidden.
        /// </summary>
        public PopupExitManager                     PopupExitManager;
        public UIOptionSelectorBase                 PlaySelector;
        public UIOptionSelectorBase                 BackSelector;
        
        //Images
        public Sprite       LockedThemeSprite;
        /// <summary>
        /// Unlocked artwork per theme. ShowBackgroundImg puts ThemeSpr(i+1) back on ThemeImg(i+1)
        /// after an unlock, replacing LockedThemeSprite.
        /// </summary>
        public Sprite       ThemeSpr1;
        public Sprite       ThemeSpr2;
        public Sprite       ThemeSpr3;
        public Sprite       ThemeSpr4;
        public Sprite       ThemeSpr5;
        public Sprite       ThemeSpr6;
        public Sprite       ThemeSpr7;
        public Sprite       ThemeSpr8;
        public Sprite       ThemeSpr9;
        public Sprite       ThemeSpr10;
        public Sprite       ThemeSpr11;
        public Sprite       ThemeSpr12;
        /// <summary>
        /// Page background images. They carry LockedThemeSprite while a theme is locked or while
        /// its unlock is being replayed.
        /// </summary>
        public Image        ThemeImg1;
        public Image        ThemeImg2;
        public Image        ThemeImg3;
        public Image        ThemeImg4;
        public Image        ThemeImg5;
        public Image        ThemeImg6;
        public Image        ThemeImg7;
        public Image        ThemeImg8;
        public Image        ThemeImg9;
        public Image        ThemeImg10;
        public Image        ThemeImg11;
        public Image        ThemeImg12;
        /// <summary>
        /// Tags faded in for the theme whose index is stored in the ThemeIsNew preference.
        /// </summary>
        public Image        NewTag1;
        public Image        NewTag2;
        public Image        NewTag3;
        public Image        NewTag4;
        public Image        NewTag5;
        public Image        NewTag6;
        public Image        NewTag7;
        public Image        NewTag8;
        public Image        NewTag9;
        public Image        NewTag10;
        public Image        NewTag11;
        public Image        NewTag12;
        
        //Highscores
        public TextMeshProUGUI      ThemeHighscore1;
        public TextMeshProUGUI      ThemeHighscore2;
        public TextMeshProUGUI      ThemeHighscore3;
        public TextMeshProUGUI      ThemeHighscore4;
        public TextMeshProUGUI      ThemeHighscore5;
        public TextMeshProUGUI      ThemeHighscore6;
        public TextMeshProUGUI      ThemeHighscore7;
        public TextMeshProUGUI      ThemeHighscore8;
        public TextMeshProUGUI      ThemeHighscore9;
        public TextMeshProUGUI      ThemeHighscore10;
        public TextMeshProUGUI      ThemeHighscore11;
        public TextMeshProUGUI      ThemeHighscore12;
        
        //Stars
        public GameObject           ThemeStar1;
        public GameObject           ThemeStar2;
        public GameObject           ThemeStar3;
        public GameObject           ThemeStar4;
        public GameObject           ThemeStar5;
        public GameObject           ThemeStar6;
        public GameObject           ThemeStar7;
        public GameObject           ThemeStar8;
        public GameObject           ThemeStar9;
        public GameObject           ThemeStar10;
        public GameObject           ThemeStar11;
        public GameObject           ThemeStar12;
        
        //Buttons
        public Button               ThemeBtn1;
        public Button               ThemeBtn2;
        public Button               ThemeBtn3;
        public Button               ThemeBtn4;
        public Button               ThemeBtn5;
        public Button               ThemeBtn6;
        public Button               ThemeBtn7;
        public Button               ThemeBtn8;
        public Button               ThemeBtn9;
        public Button               ThemeBtn10;
        public Button               ThemeBtn11;
        public Button               ThemeBtn12;
        
        //Lock icons
        public GameObject           LockImg1;
        /// <summary>
        /// The LockImg fields must keep the LockImg-plus-number naming, because
        /// ShakePadlockSongLocked fetches them by field name through reflection. Each one also
        /// needs an Animator with a lock_explode state and a parent carrying a Button.
        /// </summary>
        public GameObject           LockImg2;
        public GameObject           LockImg3;
        public GameObject           LockImg4;
        public GameObject           LockImg5;
        public GameObject           LockImg6;
        public GameObject           LockImg7;
        public GameObject           LockImg8;
        public GameObject           LockImg9;
        public GameObject           LockImg10;
        public GameObject           LockImg11;
        public GameObject           LockImg12;
        
        private LoadScene           _loadScene;
        private PlayerManager       _playerManager;
        private GameManager         _gameManager;
        private PlayerSaveManager   _playerSaveManager;
        /// <summary>
        /// True until BackToMenu runs once; while it is true, ShowSelectorScreen skips
        /// ScrollSnapRect.SetAllSettings.
        /// </summary>
        private bool                _firstTime;
        /// <summary>
        /// Set while the selector is shown; Update only listens for the back input while it is
        /// true.
        /// </summary>
        private bool                _visible;
        /// <summary>
        /// Page index of the last unlocked theme, read again from the save manager each time the
        /// screen opens.
        /// </summary>
        private int                 _lastUnlockedPage;
        /// <summary>
        /// Index of the theme whose unlock animation last started. HideBackgroundImg and
        /// ShowBackgroundImg act on it, and it is 0 until ShakeLock first runs.
        /// </summary>
        private int                 _currentUnlocking;

        /// <summary>
        /// Resolves the shared managers once. The methods below use them without null checks, so
        /// they must be findable when Start runs.
        /// </summary>
        private void Start()
        {
            _firstTime = true;
            _loadScene = Finder.FindLoadScene();
            _gameManager = Finder.FindGameManager();
            _playerManager = Finder.FindPlayerManager();
            _playerSaveManager = Finder.FindSaveManager();
            _lastUnlockedPage = 0;
        }

        /// <summary>
        /// Polls the back input every frame, but only while the selector is showing, so the same
        /// input does nothing here from the main menu.
        /// </summary>
        private void Update()
        {
            if (!_visible) return;
            CheckBackAction(BackToMenu);
        }
        
        /// <summary>
        /// Keyboard input is tested with InputHandler.Back and any other last-used device with
        /// InputHandler.Close. The action runs at most once per call.
        /// </summary>
        private void CheckBackAction(System.Action BackAction)
        {
            if (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard ||
                InputHandler.LastInputUsed == InputHandler.LastController.Keyboard)
            {
                if (InputHandler.Back())
                {
                    BackAction();
                    return;
                }
            }
            else
            {
                if (InputHandler.Close())
                {
                    BackAction();
                    return;
                }
            }
        }

        /// <summary>
        /// Entry point for the play action in the main menu. It returns at once while input is
        /// disabled, which also drops repeated presses, because input is switched off at the end of
        /// both branches; ShowSelectorScreen turns it back on after its fade.
        /// </summary>
        public void CheckPlayOrSelector()
        {
            if (!InputHandler.InputEnabled) return;

            if (_playerManager.ShowThemesSelector)
            {
                ManageThemeSelectorScreen();
            }
            else //If player has checked option false, start game directly
            {
                // The default mode is set before starting, and the game is only started when
                // PlayGame's grandparent object is active in the hierarchy.
                _gameManager.SetModeDefault();
                
                if (PlayGame.transform.parent.parent.gameObject.activeSelf)
                    PlayGame.FadeOutAndStartGame(true);
            }
                
            // Runs after either branch. On the selector path input stays off for the 0.75 second
            // fade, until ShowSelectorScreen re-enables it.
            InputHandler.SetInputState(false);
        }

        /// <summary>
        /// Darkens the screen, picks the page to open on and sets the controller light, then leaves
        /// the actual swap to the coroutine.
        /// </summary>
        private void ManageThemeSelectorScreen()
        {
            BlackOpacity.raycastTarget = true;
            BlackOpacity.DOKill();
            BlackOpacity.DOFade(1, .75f);
            
            _lastUnlockedPage = _playerSaveManager.GetLastUnlocked();
            
            // With an unlock pending (ShowUnlocked is 1) the scroll opens one page before the new
            // theme so it can glide onto it. For example, a last unlocked page of 3 opens on page
            // 2, and page 0 is clamped to stay 0. With no unlock pending it opens directly on the
            // last unlocked page.
            if (PlayerPrefs.GetInt("ShowUnlocked") == 0)
            {
                ScrollSnapRect.startingPage = _lastUnlockedPage;              
            }
            else
            {
                ScrollSnapRect.startingPage = Mathf.Max(_lastUnlockedPage - 1, 0);
            }
            
            // The light colour is looked up in SongsColors by the starting page, so that table
            // needs an entry for each page index.
            DualShockLightManager.SetDS4Light(core.configs.Colors.DS4Colors.SongsColors[ScrollSnapRect.startingPage]);
            
            StartCoroutine(ShowSelectorScreen());
        }

        /// <summary>
        /// Waits 0.75 seconds, the length of the fade to black, so the menu is hidden and the
        /// selector shown only while the screen is covered. It then fades back in over 1.25
        /// seconds.
        /// </summary>
        private IEnumerator ShowSelectorScreen()
        {
            _visible = true;
            MainMenuShower.InMainMenu = false;
            UnLockPlayBtn();

            var startTime = Time.time;
            // Scaled time is used, so a changed Time.timeScale stretches or shrinks the wait.
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            MenuElements.SetActive(false);

            // Input is restored once the screen is black. ShowAnimationUnlocked then blocks game
            // input separately until its checks finish.
            InputHandler.SetInputState(true);

            ThemeSelectorScreen.SetActive(true);

            // Skipped on the first opening only; after a return through BackToMenu, the scroll's
            // settings are applied again.
            if (!_firstTime)
            {
                ScrollSnapRect.SetAllSettings();
            }
            
            //If has been showed, update ThemeIsNew value to be showned after
            if (PlayerPrefs.GetInt("ShowUnlocked") == 1)
            {
                // Copying ShowTheme into ThemeIsNew before SetThemesInfo runs makes that call fade
                // in the new tag for the theme being unlocked.
                PlayerPrefs.SetInt("ThemeIsNew", PlayerPrefs.GetInt("ShowTheme"));
            }
            
            // Must come after the ThemeIsNew update above so the tag state is current. It also
            // reapplies locked visuals from the save data on every opening.
            SetThemesInfo();
            
            // The main menu music stops as the selector appears; a page demo replaces it later in
            // CheckIfShowNewUnlockedTheme.
            AudioHelper.StopAudio("MainMenu_Theme");
            
            // Clicks pass through again as soon as the fade back starts.
            BlackOpacity.raycastTarget = false;
            BlackOpacity.DOKill();
            BlackOpacity.DOFade(0, 1.25f);
            
            StartCoroutine(ShowAnimationUnlocked());
        }

        //This function will check if unlock animation of new level must be showed
        private IEnumerator ShowAnimationUnlocked()
        {
            // Game input stays blocked from here until either CheckIfShowNewUnlockedTheme or
            // StartLockExplosion unblocks it. The 0.65 second wait lets the overlay mostly clear
            // first.
            _gameManager.BlockInput();
            var startTime = Time.time;
            while (Time.time < startTime + 0.65f)
            {
                yield return null;
            }

            CheckIfShowNewUnlockedTheme();
        }

        /// <summary>
        /// With no unlock pending, it plays the demo for the opening page and frees input.
        /// Otherwise it clears the flag first so the animation plays only once, scrolls to the
        /// ShowTheme page and starts its lock sequence; no demo is started on that path.
        /// </summary>
        private void CheckIfShowNewUnlockedTheme()
        {
            if (PlayerPrefs.GetInt("ShowUnlocked") == 0)
            {
                PlayDemoSong(ScrollSnapRect.startingPage);
                _gameManager.UnBlockInput();
            }
            else
            {
                PlayerPrefs.SetInt("ShowUnlocked", 0);
                var lockElement = PlayerPrefs.GetInt("ShowTheme");
                
                // LerpToPage moves from the starting page, which ManageThemeSelectorScreen set one
                // page earlier.
                ScrollSnapRect.LerpToPage(lockElement);
                ShakeLock(lockElement);
            }
        }

        //Shake lock passed from above function
        private void ShakeLock(int lockElement)
        {
            // Stored so the public HideBackgroundImg and ShowBackgroundImg act on this theme.
            _currentUnlocking = lockElement;
            
            //This variable will store current lockImg
            var currentLockImg = new GameObject();

            // Relocks the page visually for the replay: the highscore fades out over 0.2 seconds,
            // the locked sprite goes on, and the matching padlock is picked.
            switch (lockElement)
            {
                case 0:
                    ThemeHighscore1.DOFade(0, 0.2f);
                    ThemeImg1.sprite = LockedThemeSprite;
                    currentLockImg = LockImg1;
                    break;
                case 1:
                    ThemeHighscore2.DOFade(0, 0.2f);
                    ThemeImg2.sprite = LockedThemeSprite;
                    currentLockImg = LockImg2;
                    break;
                case 2:
                    ThemeHighscore3.DOFade(0, 0.2f);
                    ThemeImg3.sprite = LockedThemeSprite;
                    currentLockImg = LockImg3;
                    break;
                case 3:
                    ThemeHighscore4.DOFade(0, 0.2f);
                    ThemeImg4.sprite = LockedThemeSprite;
                    currentLockImg = LockImg4;
                    break;
                case 4:
                    ThemeHighscore5.DOFade(0, 0.2f);
                    ThemeImg5.sprite = LockedThemeSprite;
                    currentLockImg = LockImg5;
                    break;
                case 5:
                    ThemeHighscore6.DOFade(0, 0.2f);
                    ThemeImg6.sprite = LockedThemeSprite;
                    currentLockImg = LockImg6;
                    break;
                case 6:
                    ThemeHighscore7.DOFade(0, 0.2f);
                    ThemeImg7.sprite = LockedThemeSprite;
                    currentLockImg = LockImg7;
                    break;
                case 7:
                    ThemeHighscore8.DOFade(0, 0.2f);
                    ThemeImg8.sprite = LockedThemeSprite;
                    currentLockImg = LockImg8;
                    break;
                case 8:
                    ThemeHighscore9.DOFade(0, 0.2f);
                    ThemeImg9.sprite = LockedThemeSprite;
                    currentLockImg = LockImg9;
                    break;
                case 9:
                    ThemeHighscore10.DOFade(0, 0.2f);
                    ThemeImg10.sprite = LockedThemeSprite;
                    currentLockImg = LockImg10;
                    break;
                case 10:
                    ThemeHighscore11.DOFade(0, 0.2f);
                    ThemeImg11.sprite = LockedThemeSprite;
                    currentLockImg = LockImg11;
                    break;
                case 11:
                    ThemeHighscore12.DOFade(0, 0.2f);
                    ThemeImg12.sprite = LockedThemeSprite;
                    currentLockImg = LockImg12;
                    break;
            }
            
            //Enable lock & Init shake effect & unlock explode
            currentLockImg.SetActive(true);
            // Both coroutines start together. The shake begins at 0.5 seconds and runs for 1.15
            // seconds; the explosion plays at 1.35 seconds, during the shake, and input is freed
            // at 1.8 seconds.
            StartCoroutine(StartShake(currentLockImg));
            StartCoroutine(StartLockExplosion(currentLockImg.GetComponent<Animator>(), lockElement));
        }

        //This are extra functions created to avoid another lags, to be executed independently
        private IEnumerator StartShake(GameObject currentLock)
        {
            // Half-second pause before the shake. DOShakePosition then takes DOTween's duration,
            // strength, vibrato, randomness, snapping and fade-out arguments.
            var startTime = Time.time;
            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }

            //Lock shake
            currentLock.transform.DOShakePosition(1.15f, 26, 20, 30, true, true);
        }
        /// <summary>
        /// Waits 1.35 seconds, plays lock_explode and re-enables the Button on the lock's parent.
        /// After another 0.45 seconds it unblocks input and sets the light from the page the scroll
        /// now shows.
        /// </summary>
        private IEnumerator StartLockExplosion(Animator lockAnim, int unlockedElement)
        {
            var startTime = Time.time;
            while (Time.time < startTime + 1.35f)
            {
                yield return null;
            }

            //Explode lock
            lockAnim.Play("lock_explode");
                                    
            //Enable button again
            lockAnim.transform.parent.GetComponent<Button>().enabled = true;

            startTime = Time.time;
            while (Time.time < startTime + 0.45f)
            {
                yield return null;
            }
            
            _gameManager.UnBlockInput();
            
            //Change DS4 Light color
            DualShockLightManager.SetDS4Light(core.configs.Colors.DS4Colors.SongsColors[ScrollSnapRect.CurrentPage]);
        }

        /// <summary>
        /// Fades the background of the theme in _currentUnlocking to transparent over 0.2 seconds;
        /// indices outside 0 to 11 do nothing.
        /// </summary>
        public void HideBackgroundImg()
        {
            switch (_currentUnlocking)
            {
                case 0: 
                    ThemeImg1.DOFade(0, 0.2f);
                    break;
                case 1:
                    ThemeImg2.DOFade(0, 0.2f);
                    break;
                case 2:
                    ThemeImg3.DOFade(0, 0.2f);
                    break;
                case 3:
                    ThemeImg4.DOFade(0, 0.2f);
                    break;
                case 4:
                    ThemeImg5.DOFade(0, 0.2f);
                    break;
                case 5:
                    ThemeImg6.DOFade(0, 0.2f);
                    break;
                case 6:
                    ThemeImg7.DOFade(0, 0.2f);
                    break;
                case 7:
                    ThemeImg8.DOFade(0, 0.2f);
                    break;
                case 8:
                    ThemeImg9.DOFade(0, 0.2f);
                    break;
                case 9:
                    ThemeImg10.DOFade(0, 0.2f);
                    break;
                case 10:
                    ThemeImg11.DOFade(0, 0.2f);
                    break;
                case 11:
                    ThemeImg12.DOFade(0, 0.2f);
                    break;
            }
        }
        
        /// <summary>
        /// Puts the real artwork back on the unlocking theme and fades the image and its new tag in
        /// over 1.4 seconds. Index 0 fades only the image and has no tag.
        /// </summary>
        public void ShowBackgroundImg()
        {
            switch (_currentUnlocking)
            {
                case 0: 
                    ThemeImg1.sprite = ThemeSpr1;
                    ThemeImg1.DOFade(1, 1.4f);
                    break;
                case 1:
                    ThemeImg2.sprite = ThemeSpr2;
                    NewTag2.DOFade(1, 1.4f);
                    ThemeImg2.DOFade(1, 1.4f);
                    break;
                case 2:
                    ThemeImg3.sprite = ThemeSpr3;
                    NewTag3.DOFade(1, 1.4f);
                    ThemeImg3.DOFade(1, 1.4f);
                    break;
                case 3:
                    ThemeImg4.sprite = ThemeSpr4;
                    NewTag4.DOFade(1, 1.4f);
                    ThemeImg4.DOFade(1, 1.4f);
                    break;
                case 4:
                    ThemeImg5.sprite = ThemeSpr5;
                    NewTag5.DOFade(1, 1.4f);
                    ThemeImg5.DOFade(1, 1.4f);
                    break;
                case 5:
                    ThemeImg6.sprite = ThemeSpr6;
                    NewTag6.DOFade(1, 1.4f);
                    ThemeImg6.DOFade(1, 1.4f);
                    break;
                case 6:
                    ThemeImg7.sprite = ThemeSpr7;
                    NewTag7.DOFade(1, 1.4f);
                    ThemeImg7.DOFade(1, 1.4f);
                    break;
                case 7:
                    ThemeImg8.sprite = ThemeSpr8;
                    NewTag8.DOFade(1, 1.4f);
                    ThemeImg8.DOFade(1, 1.4f);
                    break;
                case 8:
                    ThemeImg9.sprite = ThemeSpr9;
                    NewTag9.DOFade(1, 1.4f);
                    ThemeImg9.DOFade(1, 1.4f);
                    break;
                case 9:
                    ThemeImg10.sprite = ThemeSpr10;
                    NewTag10.DOFade(1, 1.4f);
                    ThemeImg10.DOFade(1, 1.4f);
                    break;
                case 10:
                    ThemeImg11.sprite = ThemeSpr11;
                    NewTag11.DOFade(1, 1.4f);
                    ThemeImg11.DOFade(1, 1.4f);
                    break;
                case 11:
                    ThemeImg12.sprite = ThemeSpr12;
                    NewTag12.DOFade(1, 1.4f);
                    ThemeImg12.DOFade(1, 1.4f);
                    break;
            }
        }

        /// <summary>
        /// Input is not checked here, so this runs whenever Update sees the back input. Clearing
        /// _visible first stops Update from firing it again during the fade, and clearing
        /// _firstTime makes the next opening reapply the scroll settings.
        /// </summary>
        public void BackToMenu()
        {
            _visible = false;
            _firstTime = false;
            BlackOpacity.raycastTarget = true;
            BlackOpacity.DOKill();
            BlackOpacity.DOFade(1, .75f);
            
            StopDemoSongs();
            
            StartCoroutine(HideSelectorScreen());
        }

        /// <summary>
        /// Mirrors ShowSelectorScreen. After the 0.75 second darkening it restores the main menu,
        /// its music and its light, then fades in over 1.25 seconds.
        /// </summary>
        private IEnumerator HideSelectorScreen()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 0.75f)
            {
                yield return null;
            }

            MenuElements.SetActive(true);
            MainMenuShower.InMainMenu = true;
            PopupExitManager.MainMenuVisible = true;
            ThemeSelectorScreen.SetActive(false);

            AudioHelper.LaunchTheme("MainMenu_Theme");

            BlackOpacity.raycastTarget = false;
            BlackOpacity.DOKill();
            BlackOpacity.DOFade(0, 1.25f);
            
            DualShockLightManager.SetDS4Light(core.configs.Colors.DS4Colors.MainMenu);
        }
        
        /// <summary>
        /// The play text's alpha serves as the lock flag: LockPlayBtn fades it to 0.3 and
        /// UnLockPlayBtn to 1. Any value under 1, including one mid-fade, is treated as locked, and
        /// the press only shakes the padlock and plays a sound.
        /// </summary>
        public void PlayLevel(TextMeshProUGUI playBtnTxt)
        {
            if (!InputHandler.InputEnabled) return;
            
            if (playBtnTxt.color.a < 1)
            {
                ShakePadlockSongLocked();
                PlayLockedSound();
            }
            else
            {
                _gameManager.SetModeDefault();
                
                ScrollSnapRect.ControlsEnabled = false;
                // The page is read once, so the preferences below all store the same index even if
                // the scroll moves.
                var currentPageFixed = ScrollSnapRect.CurrentPage;
                
                //Reset label is new theme if was unlocked in current session
                if (PlayerPrefs.GetInt("ThemeIsNew") == currentPageFixed)
                {
                    // -1 matches no page index, so no new tag is shown on the next opening.
                    PlayerPrefs.SetInt("ThemeIsNew", -1);
                }
                
                // LevelOn and LevelOnDefault both receive the page index before the scene load
                // starts.
                PlayerPrefs.SetInt("LevelOn", currentPageFixed);
                PlayerPrefs.SetInt("LevelOnDefault", currentPageFixed); 
                
                FadeOutAndStartGame();
            }
        }

        /// <summary>
        /// Looks up LockImg(page+1) by name, so page 0 uses LockImg1; a page outside 0 to 11 finds
        /// no field and throws. The shake is skipped while the lock is still tweening, so rapid
        /// presses do not stack shakes.
        /// </summary>
        private void ShakePadlockSongLocked()
        {
            var lockImg = GetType().GetField("LockImg" + (ScrollSnapRect.CurrentPage + 1)).GetValue(this) as GameObject;
            var lockTransform = lockImg.GetComponent<RectTransform>();

            if (!DOTween.IsTweening(lockTransform, true))
            {
                lockTransform.transform.DOShakePosition(1, 20, 15, 25, true, true);
            }
        }
        
        /// <summary>
        /// Stopping before launching restarts the sound from the beginning on every locked press.
        /// </summary>
        private void PlayLockedSound()
        {
            AudioHelper.StopAudio("LockedSong");
            AudioHelper.LaunchTheme("LockedSong");
        }
        
        /// <summary>
        /// Blocks both input paths and plays the click effect. It then darkens the screen over 1.65
        /// seconds while the demo songs fade over 1.5 seconds, raises OnStartGame and hands off to
        /// the timed load.
        /// </summary>
        private void FadeOutAndStartGame()
        {
            if (!InputHandler.InputEnabled) return;

            _gameManager.BlockInput();
            
            InputHandler.SetInputState(false);
            
            PlaySoundEffectScript.PlayAudioSfx(PlaySoundEffectScript.EffectToLaunchOnClick);
                
            BlackOpacity.raycastTarget = true;
            BlackOpacity.DOKill();
            BlackOpacity.DOFade(1, 1.65f);
            
            FadeOutDemoSongs(1.5f);

            // Raised before the wait, while the screen is still fading.
            EventDispatcher.OnStartGame();

            StartCoroutine(WaitAndStartGame());
        }

        /// <summary>
        /// Waits 1.7 seconds, just past the 1.65 second fade, so the scene loads behind a fully
        /// black screen.
        /// </summary>
        private IEnumerator WaitAndStartGame()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 1.7f)
            {
                yield return null;
            }
            
            LoadSynchScene();
        }

        /// <summary>
        /// Input and overlay raycasts are restored before the load, so they are not left disabled.
        /// </summary>
        private void LoadSynchScene()
        {
            InputHandler.SetInputState(true);
            BlackOpacity.raycastTarget = false;
            _loadScene.LoadNewScene("SynchScene");
        }

        /// <summary>
        /// Fills each page from two save strings. themesInfo holds ';'-separated entries whose
        /// ':'-separated fields 1 and 2 are the score and the star flag; unlockedThemes has one
        /// character per theme, with '0' meaning locked. For example, "x:120:true;x:0:false;"
        /// splits into three parts, the last one empty, and the loop stops before it, so only
        /// entries 0 and 1 are handled.
        /// </summary>
        private void SetThemesInfo()
        {
            var themesInfo = _playerSaveManager.GetThemesInfo();
            var unlockedThemes = _playerSaveManager.GetUnlockedThemes();
            
            string[] themeInfo = themesInfo.Split(new[] { ';'});

            // Length - 1 drops the final part after the trailing separator, and entries past index
            // 11 hit no case.
            for (int i = 0; i < themeInfo.Length - 1; i++)
            {
                // An entry with fewer than three ':' fields throws here.
                var themeScore = themeInfo[i].Split(':')[1];
                var themeStarString = themeInfo[i].Split(':')[2];
                switch (i)
                {
                    // Index 0 has no ThemeIsNew check, so the preference's default of 0 when unset
                    // never tags the first theme.
                    case 0:
                        ThemeHighscore1.text = TextUtils.GetHighScoreText(themeScore);
                        // Only the exact string false hides the star; any other value leaves the
                        // star unchanged.
                        if (themeStarString == "false")
                        {
                            ThemeStar1.SetActive(false);
                        }

                        // This method only applies locked visuals and never reverses them; pages
                        // that are unlocked keep whatever state they already have.
                        if (unlockedThemes[0].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg1.sprite = LockedThemeSprite;
                                LockImg1.SetActive(true);
                                ThemeHighscore1.gameObject.SetActive(false);
                            }
                        }

                        break;

                    case 1:
                        ThemeHighscore2.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar2.SetActive(false);
                        }

                        if (unlockedThemes[1].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg2.sprite = LockedThemeSprite;
                                LockImg2.SetActive(true);
                                ThemeHighscore2.gameObject.SetActive(false);
                            }
                        }

                        //This code is to put this theme in the case that player has been in this theme before
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore2.text = "";
                            NewTag2.DOFade(1, 0.1f);
                        }
                        break;

                    case 2:
                        ThemeHighscore3.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar3.SetActive(false);
                        }

                        if (unlockedThemes[2].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg3.sprite = LockedThemeSprite;
                                LockImg3.SetActive(true);
                                ThemeHighscore3.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore3.text = "";
                            NewTag3.DOFade(1, 0.1f);
                        }
                        break;

                    case 3:
                        ThemeHighscore4.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar4.SetActive(false);
                        }

                        if (unlockedThemes[3].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg4.sprite = LockedThemeSprite;
                                LockImg4.SetActive(true);
                                ThemeHighscore4.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore4.text = "";
                            NewTag4.DOFade(1, 0.1f);
                        }
                        break;

                    case 4:
                        ThemeHighscore5.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar5.SetActive(false);
                        }

                        if (unlockedThemes[4].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg5.sprite = LockedThemeSprite;
                                LockImg5.SetActive(true);
                                ThemeHighscore5.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore5.text = "";
                            NewTag5.DOFade(1, 0.1f);
                        }
                        break;

                    case 5:
                        ThemeHighscore6.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar6.SetActive(false);
                        }

                        if (unlockedThemes[5].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg6.sprite = LockedThemeSprite;
                                LockImg6.SetActive(true);
                                ThemeHighscore6.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore6.text = "";
                            NewTag6.DOFade(1, 0.1f);
                        }
                        break;

                    case 6:
                        ThemeHighscore7.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar7.SetActive(false);
                        }

                        if (unlockedThemes[6].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg7.sprite = LockedThemeSprite;
                                LockImg7.SetActive(true);
                                ThemeHighscore7.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore7.text = "";
                            NewTag7.DOFade(1, 0.1f);
                        }
                        break;

                    case 7:
                        ThemeHighscore8.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar8.SetActive(false);
                        }

                        if (unlockedThemes[7].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg8.sprite = LockedThemeSprite;
                                LockImg8.SetActive(true);
                                ThemeHighscore8.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore8.text = "";
                            NewTag8.DOFade(1, 0.1f);
                        }
                        break;

                    case 8:
                        ThemeHighscore9.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar9.SetActive(false);
                        }

                        if (unlockedThemes[8].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg9.sprite = LockedThemeSprite;
                                LockImg9.SetActive(true);
                                ThemeHighscore9.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore9.text = "";
                            NewTag9.DOFade(1, 0.1f);
                        }
                        break;

                    case 9:
                        ThemeHighscore10.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar10.SetActive(false);
                        }

                        if (unlockedThemes[9].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg10.sprite = LockedThemeSprite;
                                LockImg10.SetActive(true);
                                ThemeHighscore10.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore10.text = "";
                            NewTag10.DOFade(1, 0.1f);
                        }
                        break;

                    case 10:
                        ThemeHighscore11.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar11.SetActive(false);
                        }

                        if (unlockedThemes[10].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg11.sprite = LockedThemeSprite;
                                LockImg11.SetActive(true);
                                ThemeHighscore11.gameObject.SetActive(false);
                            }
                        }
                        
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore11.text = "";
                            NewTag11.DOFade(1, 0.1f);
                        }
                        break;

                    case 11:
                        ThemeHighscore12.text = TextUtils.GetHighScoreText(themeScore);
                        if (themeStarString == "false")
                        {
                            ThemeStar12.SetActive(false);
                        }

                        // For index 11 the new-tag check runs before the lock check. Both touch
                        // ThemeHighscore12, one clearing its text and the other deactivating its
                        // object, so the order does not change the result.
                        if (PlayerPrefs.GetInt("ThemeIsNew") == i)
                        {
                            ThemeHighscore12.text = "";
                            NewTag12.DOFade(1, 0.1f);
                        }
                        
                        if (unlockedThemes[11].ToString() == "0")
                        {
                            if (!UnlockAll)
                            {
                                ThemeImg12.sprite = LockedThemeSprite;
                                LockImg12.SetActive(true);
                                ThemeHighscore12.gameObject.SetActive(false);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Dims the play button's first child text to 0.3 alpha over 0.2 seconds and turns off its
        /// click sound. PlayLevel reads this alpha to refuse locked pages.
        /// </summary>
        private void LockPlayBtn()
        {
            PlaySoundEffectScript.IsActive = false;
            PlayBtn.transform.GetChild(0).GetComponent<TextMeshProUGUI>().DOFade(.3f, 0.2f);
        }
        
        /// <summary>
        /// Restores full alpha and the click sound. It is called on every opening, so the button
        /// starts out usable.
        /// </summary>
        private void UnLockPlayBtn()
        {
            PlaySoundEffectScript.IsActive = true;
            PlayBtn.transform.GetChild(0).GetComponent<TextMeshProUGUI>().DOFade(1, 0.2f);
        }

        /// <summary>
        /// Called with a page index; with UnlockAll on it returns early and leaves the button as
        /// ShowSelectorScreen set it. Character '1' at the index unlocks the button and any other
        /// character locks it. For example, with "110000000000", index 1 unlocks and index 2 locks;
        /// an index past the end of the string throws.
        /// </summary>
        public void SetPlayBtn(int index)
        {
            if (UnlockAll)
                return;
            
            if (new StringBuilder(_playerSaveManager.GetUnlockedThemes())[index] == '1')
            {
                UnLockPlayBtn();
            }
            else
            {
                LockPlayBtn();
            }
        }

        /// <summary>
        /// Stops every demo first so at most one plays; an index outside 0 to 11 leaves silence.
        /// delaySoundTime is passed to AudioHelper unchanged.
        /// </summary>
        public void PlayDemoSong(int currentPage, float delaySoundTime = 0f)
        {
            StopDemoSongs();
            
            switch (currentPage)
            {
                case 0:
                    AudioHelper.LaunchTheme("Adrift_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 1:
                    AudioHelper.LaunchTheme("HighTide_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 2:
                    AudioHelper.LaunchTheme("AsTheCrow_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 3:
                    AudioHelper.LaunchTheme("BaleOut_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 4:
                    AudioHelper.LaunchTheme("Afternoon_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 5:
                    AudioHelper.LaunchTheme("CutAndRun_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 6:
                    AudioHelper.LaunchTheme("DeepSix_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 7:
                    AudioHelper.LaunchTheme("Cruising_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 8:
                    AudioHelper.LaunchTheme("Feeling_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 9:
                    AudioHelper.LaunchTheme("DavyJones_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 10:
                    AudioHelper.LaunchTheme("SeaBreeze_Demo", false, 1, null, delaySoundTime);
                    break;
                
                case 11:
                    AudioHelper.LaunchTheme("Eternal_Demo", false, 1, null, delaySoundTime);
                    break;
            }
        }
        
        /// <summary>
        /// Stops all twelve demos by name, so this list must stay in step with the names used in
        /// PlayDemoSong.
        /// </summary>
        public void StopDemoSongs()
        {
            AudioHelper.StopAudio("Adrift_Demo");
            AudioHelper.StopAudio("HighTide_Demo");
            AudioHelper.StopAudio("AsTheCrow_Demo");
            AudioHelper.StopAudio("BaleOut_Demo");
            AudioHelper.StopAudio("Afternoon_Demo");
            AudioHelper.StopAudio("CutAndRun_Demo");
            AudioHelper.StopAudio("DeepSix_Demo");
            AudioHelper.StopAudio("Cruising_Demo");
            AudioHelper.StopAudio("Feeling_Demo");
            AudioHelper.StopAudio("DavyJones_Demo");
            AudioHelper.StopAudio("SeaBreeze_Demo");
            AudioHelper.StopAudio("Eternal_Demo");
        }
        
        /// <summary>
        /// Fades every demo over fadeTime seconds instead of cutting it. FadeOutAndStartGame passes
        /// 1.5 seconds, which finishes before its 1.7 second load.
        /// </summary>
        public void FadeOutDemoSongs(float fadeTime)
        {
            AudioHelper.FadeOutAudio("Adrift_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("HighTide_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("AsTheCrow_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("BaleOut_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("Afternoon_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("CutAndRun_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("DeepSix_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("Cruising_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("Feeling_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("DavyJones_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("SeaBreeze_Demo", 0, fadeTime);
            AudioHelper.FadeOutAudio("Eternal_Demo", 0, fadeTime);
        }
    }
}
