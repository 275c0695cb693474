using Audio_SFX;
using Code.Scripts.Menus.Buttons;
using Menus;
using Menus.Buttons;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The menu's ways into a theme: PlayBtn carries PlayGame (its grandparent is the active
    /// MenuContainer) and calls ThemeSelectorManager.CheckPlayOrSelector; ModeBtn carries
    /// PlayModePlus. The selector (on "Canvas") shows "ThemeSelectorScreen": a ScrollSnapRect over
    /// twelve pages "Theme1".."Theme12" (image and button, with "LockImage", "NewTag", "Highscore"
    /// and "Star"), its own "PlayBtnSelector" (PlayLevel) and "ThemesBackBtn" (BackToMenu).
    /// </summary>
    internal static partial class MainMenuScene
    {
        private const int ThemesCount = 12;

        /// <summary>
        /// The twelve demo groups the selector plays as its pages turn, in page order.
        /// </summary>
        private static readonly string[] DemoGroups =
        {
            "Adrift_Demo", "HighTide_Demo", "AsTheCrow_Demo", "BaleOut_Demo", "Afternoon_Demo", "CutAndRun_Demo",
            "DeepSix_Demo", "Cruising_Demo", "Feeling_Demo", "DavyJones_Demo", "SeaBreeze_Demo", "Eternal_Demo"
        };

        private static ThemeSelectorManager _themeSelector;
        private static PlayModePlus _playModePlus;

        private static void BuildThemes(Transform canvas)
        {
            foreach (var demo in DemoGroups)
            {
                SoundGroup(demo, 30f);
            }

            SoundGroup("LockedSong", 1f);
            SoundGroup("Play_Button", 1f);

            var menuElements = _shower.MenuElements.transform;
            var playBtn = menuElements.Find("PlayBtn");
            var modeBtn = menuElements.Find("ModeBtn");

            _themeSelector = canvas.gameObject.AddComponent<ThemeSelectorManager>();
            _themeSelector.MainMenuShower = _shower;
            _themeSelector.MenuElements = _shower.MenuElements;
            _themeSelector.BlackOpacity = _shower.BlackOpacity;
            _themeSelector.PopupExitManager = _shower.PopupExitManager;
            _themeSelector.LockedThemeSprite = Placeholder<Sprite>("LockedTheme");

            var playGame = playBtn.gameObject.AddComponent<PlayGame>();
            playGame.ThemeSelector = _themeSelector;
            playGame.BlackOverlay = _shower.BlackOpacity;
            playGame.PlaySoundEffectScript = playBtn.GetComponent<SoundEffect>();
            playGame.PlusSoundEffectScript = modeBtn.GetComponent<SoundEffect>();
            _themeSelector.PlayGame = playGame;

            _playModePlus = modeBtn.gameObject.AddComponent<PlayModePlus>();
            _playModePlus.PlayGame = playGame;

            var screen = UiNode("ThemeSelectorScreen", canvas, false).transform;
            _themeSelector.ThemeSelectorScreen = screen.gameObject;
            _themeSelector.ScrollSnapRect = BuildThemePages(screen);

            // The selector's own play button: its text's alpha tells PlayLevel whether the page is locked.
            var selectorPlayBtn = Ui<Image>("PlayBtnSelector", screen).gameObject.AddComponent<Button>();
            var selectorPlayTxt = Localized("PlayBtnSelectorText", selectorPlayBtn.transform, "play");
            selectorPlayBtn.onClick.AddListener(() => _themeSelector.PlayLevel(selectorPlayTxt));
            var selectorPlaySfx = selectorPlayBtn.gameObject.AddComponent<SoundEffect>();
            selectorPlaySfx.EffectToLaunchOnHover = "";
            selectorPlaySfx.EffectToLaunchOnClick = "Play_Button";
            selectorPlaySfx.WillPlayClickSound = false;
            _themeSelector.PlayBtn = selectorPlayBtn;
            _themeSelector.PlaySoundEffectScript = selectorPlaySfx;

            var backBtn = SelectableButton("ThemesBackBtn", screen, _themeSelector.BackToMenu);
            Localized("ThemesBackText", backBtn.transform, "back");
        }

        //Twelve pages side by side; a page change sets the play button and plays the page's demo
        private static ScrollSnapRect BuildThemePages(Transform screen)
        {
            var scroll = Ui<ScrollRect>("ThemesScroll", screen);
            scroll.viewport = (RectTransform)UiNode("ThemesViewport", scroll.transform).transform;
            scroll.content = (RectTransform)UiNode("ThemesContent", scroll.viewport).transform;
            var scrollSnapRect = scroll.gameObject.AddComponent<ScrollSnapRect>();
            scrollSnapRect.OnPageChanged.AddListener(_themeSelector.SetPlayBtn);
            scrollSnapRect.OnPageChanged.AddListener(page => _themeSelector.PlayDemoSong(page));

            for (var i = 1; i <= ThemesCount; i++)
            {
                var themeImg = Ui<Image>("Theme" + i, scroll.content);
                themeImg.sprite = Placeholder<Sprite>("Theme" + i);
                themeImg.gameObject.AddComponent<Button>();

                var lockImg = Ui<Image>(core.configs.Names.MenuThemeSelector.LockedImage, themeImg.transform, false);
                // The padlock's lock_explode clip: the locked picture fades out, the theme's own
                // fades in, then the padlock goes (LockBehavior holds the clip's events).
                var lockAnimator = lockImg.gameObject.AddComponent<Animator>();
                lockAnimator.AddEvent("lock_explode", 0.1f, "HideBackgroundImg");
                lockAnimator.AddEvent("lock_explode", 0.35f, "ShowBackgroundImg");
                lockAnimator.AddEvent("lock_explode", 0.4f, "HideLock");
                lockImg.gameObject.AddComponent<LockBehavior>();

                var newTag = Hidden(Ui<Image>("NewTag", themeImg.transform));

                SetNumbered("ThemeSpr", i, themeImg.sprite);
                SetNumbered("ThemeImg", i, themeImg);
                SetNumbered("LockImg", i, lockImg.gameObject);
                SetNumbered("NewTag", i, newTag);
                SetNumbered("ThemeHighscore", i, Label("Highscore", themeImg.transform));
                SetNumbered("ThemeStar", i, Ui<Image>("Star", themeImg.transform).gameObject);
            }

            return scrollSnapRect;
        }

        //The selector's fields numbered 1 to 12 (ThemeImg1..ThemeImg12 and the like), as the inspector fills them
        private static void SetNumbered(string field, int number, object value)
        {
            typeof(ThemeSelectorManager).GetField(field + number).SetValue(_themeSelector, value);
        }
    }
}
