/*
 * Builds the main menu scene in code, attaching each component and filling in the references and
 * click handlers. Build adds MainMenuShower to "Canvas" first and keeps it in the static _shower,
 * which every builder of the partial class reads and fills. Later builders also read what earlier
 * ones stored on the shower, such as MenuElements, OptionsManagerAlt, ExitButton, BlackOpacity and
 * PopupNotificationManager, so the order of calls in Build is required. Handlers that need objects
 * created later, such as the theme selector, Mode Plus and the exit popup, are lambdas that read a
 * static field only when clicked. The empty handlers on RankingBtn and TwitterBtn are replaced by
 * BuildRanking and BuildShare, which remove all listeners first.
 */
using System.Collections.Generic;
using Audio_SFX;
using Code.Scripts.Menus;
using Game;
using Game.UI;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The MainMenu scene: the start-up flow of MainMenuShower (logo video, headphones notice,
    /// username box with its colour box, security-key box, guest box), the menu itself, the
    /// options window, the exit popup, the notification popup and the loading overlay.
    /// "Canvas" carries MainMenuShower, LoadScene, OptionsManagerAlt and PopupExitManager; under it
    /// "LogoVideo", "MenuContainer" (HeadphonesNotice, UsernameSection, EnterSecurityKeySection,
    /// GuestSection, MenuElements with LogoutUser), "OptionsWindow", "PopupExit",
    /// "PopupNotification", "LoadingCanvas" and the full-screen "BlackOpacity" on top. The
    /// scene's "Referencer" holds the loading overlay (and the option dropdowns, once added).
    /// </summary>
    internal static partial class MainMenuScene
    {
        /// <summary>
        /// Length of the logo splash video.
        /// </summary>
        private const double LogoSeconds = 3;

        /// <summary>
        /// The shower every builder in this partial class reads and fills. Build sets it before
        /// calling any builder, and calling Build again overwrites it.
        /// </summary>
        private static MainMenuShower _shower;

        public static void Build()
        {
            MainCamera();
            // Unity UI only delivers clicks and selection when an EventSystem is present in the
            // scene.
            Node("EventSystem").AddComponent<EventSystem>();
            Node("MenuSelectionsManager").AddComponent<MenuSelectionsManager>();

            var canvas = Node("Canvas").transform;
            _shower = canvas.gameObject.AddComponent<MainMenuShower>();
            // LoadScene sits on the same canvas object as the shower.
            canvas.gameObject.AddComponent<LoadScene>();

            BuildLogo(canvas);

            var menuContainer = UiNode("MenuContainer", canvas);
            _shower.MenuContainer = menuContainer;
            _shower.HeadphonesNotice = UiNode("HeadphonesNotice", menuContainer.transform);
            Localized("HeadphonesText", _shower.HeadphonesNotice.transform, "headphones");

            BuildUsernameSection(menuContainer.transform);
            BuildSecurityKeySection(menuContainer.transform);
            BuildGuestSection(menuContainer.transform);
            BuildMenuElements(menuContainer.transform);

            BuildOptionsWindow(canvas);
            BuildExitPopup(canvas);
            BuildExtras(canvas);
            BuildNotificationPopup(canvas);
            BuildRanking();
            // The overlay's manager is kept so its game object and the manager itself can be
            // handed to the Referencer below.
            var loadingServerManager = LoadingOverlay(canvas);

            // Starts black: the shower fades it out as each section shows.
            _shower.BlackOpacity = Ui<Image>("BlackOpacity", canvas);
            _shower.BlackOpacity.color = Color.black;

            var objectReference = Node("Referencer").AddComponent<ObjectReference>();
            objectReference.LoadingCanvas = loadingServerManager.gameObject;
            objectReference.LoadingServerManager = loadingServerManager;
            // Runs only after the Referencer exists, because it receives that object.
            BuildOptions(canvas, objectReference);
            BuildShare(canvas);
            BuildThemes(canvas);
        }

        private static void BuildLogo(Transform canvas)
        {
            var logoVideo = UiNode("LogoVideo", canvas);
            _shower.LogoSplashVideo = Ui<VideoPlayer>("LogoSplashVideo", logoVideo.transform);
            _shower.DesktopLogo = new VideoClip("DesktopLogo", LogoSeconds);
            // Both clips get the same length of LogoSeconds; the shower also holds the player they
            // are assigned to.
            _shower.MobileLogo = new VideoClip("MobileLogo", LogoSeconds);
        }

        private static void BuildUsernameSection(Transform parent)
        {
            // Created inactive, like the other three sections, so only the shower decides which
            // section shows.
            var section = UiNode("UsernameSection", parent, false).transform;
            _shower.UsernameSection = section.gameObject;
            Localized("UsernameTitle", section, "usernameText");
            Localized("MaxCharsUsername", section, "maxCharsUsername");

            // The name field: its text takes the player's colour; its selector needs a button.
            var nameInput = SelectableButton("NameInput", section, () => { });
            // The input field goes on the same object as the button that SelectableButton made, so
            // the button's selector and sound still apply to the field.
            _shower.UsernameInput = nameInput.gameObject.AddComponent<TMP_InputField>();
            _shower.InputNameTxt = Label("InputNameTxt", nameInput.transform);
            // The label must exist before it can become the field's text component; the shower
            // keeps a separate reference to it so it can recolour it.
            _shower.UsernameInput.textComponent = _shower.InputNameTxt;
            // With TMP_InputField, typed input stops at 12 characters.
            _shower.UsernameInput.characterLimit = 12;
            _shower.NameInputImg = nameInput.GetComponent<Image>();
            _shower.NameInputSfx = nameInput.GetComponent<SoundEffect>();
            _shower.NameInputSelector = Selector<UIOptionSelectorBase>(nameInput);
            _shower.UsernameInputSelectorSprite = UiNode("UsernameInputSelectorSprite", section, false);

            var colorsBtn = SelectableButton("ColorsBtn", section, _shower.OpenColorBox);
            Localized("ChooseColorText", colorsBtn.transform, "chooseColor");
            _shower.ColorsBoxBtn = colorsBtn;
            _shower.ColorsBoxImg = colorsBtn.GetComponent<Image>();
            _shower.ColorsSfx = colorsBtn.GetComponent<SoundEffect>();
            _shower.ColorsBtnSelector = Selector<UIOptionSelectorBase>(colorsBtn);
            _shower.BtnColors = Ui<Image>("BtnColors", colorsBtn.transform);

            var acceptBtn = SelectableButton("AcceptBtn", section, _shower.SubmitUsername);
            acceptBtn.GetComponent<SoundEffect>().EffectToLaunchOnClick = "Accept_Button";
            _shower.AcceptBtnUsername = acceptBtn;
            _shower.AcceptUsrnmImg = acceptBtn.GetComponent<Image>();
            _shower.AcceptUsrnmSfx = acceptBtn.GetComponent<SoundEffect>();
            _shower.AcceptBtnSelector = Selector<UIOptionSelectorBase>(acceptBtn);
            // The enabled and disabled labels share the "accept" key; they are two separate
            // objects the shower holds apart.
            _shower.AcceptTextEnabledUsername = Localized("AcceptTextEnabled", acceptBtn.transform, "accept").gameObject;
            _shower.AcceptTextDisabledUsername = Localized("AcceptTextDisabled", acceptBtn.transform, "accept").gameObject;

            var recoverKeyBtn = SelectableButton("RecoverKeyBtn", section, _shower.OpenEnterSecurityKeyWindow);
            Localized("RecoverKeyText", recoverKeyBtn.transform, "recoverAccountBtn");
            _shower.RecoverKeyImg = recoverKeyBtn.GetComponent<Image>();
            _shower.RecoverKeySfx = recoverKeyBtn.GetComponent<SoundEffect>();
            _shower.RecoverKeySelector = Selector<UIOptionSelectorBase>(recoverKeyBtn);

            _shower.ErrorMsgUsername = UiNode("ErrorMsgUsername", section);
            // The error container stays active while its text starts hidden.
            _shower.ErrorMsgUsernameTxt = Hidden(Localized("ErrorMsgUsernameTxt", _shower.ErrorMsgUsername.transform, "wrongUsername"));

            // The colour box is built inside the username section, so it is hidden whenever that
            // section is.
            BuildColorsBox(section);
        }

        //The ten colour buttons, in the order of SelectPlayersColor(1-10)
        private static void BuildColorsBox(Transform section)
        {
            var colorsBox = UiNode("ColorsBox", section, false);
            _shower.ColorsBox = colorsBox;
            _shower.ColorsBoxAnimator = colorsBox.AddComponent<Animator>();
            _shower.HoverSelectedColor = Ui<Image>("HoverSelectedColor", colorsBox.transform).transform;

            _shower.ColorsButtons = new List<Button>();
            // The array keeps the ten transforms in button order so they can be assigned to the
            // named colour fields after the loop.
            var boxes = new Transform[10];
            for (var i = 0; i < boxes.Length; i++)
            {
                // A per-iteration copy: a lambda capturing the loop variable i would see its final
                // value, 10, on every click. With the copy, the fourth button (i = 3) calls
                // SelectPlayersColor(4).
                var color = i + 1;
                var colorBtn = Ui<Image>("Color" + color, colorsBox.transform).gameObject.AddComponent<Button>();
                // Spacing of 50 puts i = 0 at x = -225 and i = 9 at x = 225, a row centred on the
                // box.
                colorBtn.transform.localPosition = new Vector3(-225 + 50 * i, 0, 0);
                // The lambda captures this local, so it holds the shower that exists now rather
                // than re-reading the static field when clicked.
                var shower = _shower;
                colorBtn.onClick.AddListener(() => shower.SelectPlayersColor(color));
                _shower.ColorsButtons.Add(colorBtn);
                boxes[i] = colorBtn.transform;
            }

            // Index i is colour i + 1, so SelectPlayersColor(1) is CBlue and SelectPlayersColor(4)
            // is COrange. Reordering these lines changes which transform each colour number names.
            _shower.CBlue = boxes[0];
            _shower.CRed = boxes[1];
            _shower.CLightBlue = boxes[2];
            _shower.COrange = boxes[3];
            _shower.CPurple = boxes[4];
            _shower.CYellow = boxes[5];
            _shower.CPink = boxes[6];
            _shower.CGreen = boxes[7];
            _shower.CLightPink = boxes[8];
            _shower.CGreenBlue = boxes[9];

            // The first colour is selected when the box opens.
            var firstColor = _shower.ColorsButtons[0];
            // The first colour button gets its own click sound, with an empty hover effect.
            var firstColorSfx = firstColor.gameObject.AddComponent<SoundEffect>();
            firstColorSfx.EffectToLaunchOnHover = "";
            firstColorSfx.EffectToLaunchOnClick = "Option_Click";
            _shower.FirstColorSelected = Selector<UIColorBoxSelector>(firstColor);
            // The colour-box selector is created disabled here.
            _shower.FirstColorSelected.enabled = false;

            // The back button lives inside the box, so it is hidden along with it.
            var colorsBackBtn = SelectableButton("ColorsBackBtn", colorsBox.transform, CloseColorBox(_shower));
            Localized("ColorsBackText", colorsBackBtn.transform, "back");
        }

        private static void BuildSecurityKeySection(Transform parent)
        {
            // Same layout as the username section, but the key field has no character limit and no
            // colour box.
            var section = UiNode("EnterSecurityKeySection", parent, false).transform;
            _shower.EnterSecurityKeySection = section.gameObject;
            Localized("RecoverDescription", section, "recoverDescription");

            // The empty handler only satisfies SelectableButton; typing goes through the input
            // field added on the next line.
            var keyInput = SelectableButton("KeyInput", section, () => { });
            _shower.SecurityKeyInput = keyInput.gameObject.AddComponent<TMP_InputField>();
            _shower.SecurityKeyInput.textComponent = Label("KeyInputTxt", keyInput.transform);
            _shower.KeyInputSelector = Selector<UIOptionSelectorBase>(keyInput);
            _shower.RecoveryInputSelectorSprite = UiNode("RecoveryInputSelectorSprite", section, false);

            var acceptKeyBtn = SelectableButton("AcceptKeyBtn", section, _shower.SubmitSecurityKey);
            // Overrides the default click effect that SelectableButton gave this button's
            // SoundEffect.
            acceptKeyBtn.GetComponent<SoundEffect>().EffectToLaunchOnClick = "Accept_Button";
            _shower.AcceptBtnKey = acceptKeyBtn;
            _shower.AcceptKeyBtnSelector = Selector<UIOptionSelectorBase>(acceptKeyBtn);
            _shower.AcceptTextEnabledKey = Localized("AcceptTextEnabled", acceptKeyBtn.transform, "accept").gameObject;
            _shower.AcceptTextDisabledKey = Localized("AcceptTextDisabled", acceptKeyBtn.transform, "accept").gameObject;

            var backKeyBtn = SelectableButton("BackKeyBtn", section, _shower.CloseEnterSecurityKeyWindow);
            Localized("BackKeyText", backKeyBtn.transform, "back");
            _shower.BackKeyBtnSelector = Selector<UIOptionSelectorBase>(backKeyBtn);

            _shower.ErrorMsgKey = UiNode("ErrorMsgKey", section);
            // As with the username error, the container is active and only its text starts hidden.
            _shower.ErrorMsgKeyTxt = Hidden(Localized("ErrorMsgKeyTxt", _shower.ErrorMsgKey.transform, "wrongSecurityKey"));
        }

        private static void BuildGuestSection(Transform parent)
        {
            var section = UiNode("GuestSection", parent, false).transform;
            _shower.GuestSection = section.gameObject;
            Localized("InternetErrGuest", section, "internetErrGuest");
            Localized("GuestSecondaryMsg", section, "guestSecondaryMsg");

            // The guest button keeps no selector or sound references on the shower, unlike the
            // other sections' buttons.
            _shower.AcceptBtnGuest = SelectableButton("GuestBtn", section, _shower.EnterAsGuest);
            Localized("GuestText", _shower.AcceptBtnGuest.transform, "guestIntroMsg");
        }

        private static void BuildMenuElements(Transform parent)
        {
            var menuElements = UiNode("MenuElements", parent, false).transform;
            _shower.MenuElements = menuElements.gameObject;

            // UsernameShower is added to the label's own object.
            _shower.UsernameShower = Label("Username", menuElements).gameObject.AddComponent<UsernameShower>();

            // Logging out hides the menu and brings the username box back.
            var logoutUser = menuElements.gameObject.AddComponent<LogoutUser>();
            // LogoutUser is attached to MenuElements itself, where BuildOptionsWindow later finds
            // it with GetComponent.
            var logoutBtn = SelectableButton("LogoutBtn", menuElements, logoutUser.Logout);
            Label("LogoutText", logoutBtn.transform, "LOG OUT");

            // The line selector must exist before any MenuButton call, because MenuButton finds it
            // with GetComponentInChildren under this same parent.
            var lineSelector = Ui<Image>("LineSelector", menuElements).gameObject.AddComponent<LineSelector>();
            _shower.LineSelector = lineSelector;

            // Play opens the theme selector or starts the game; Mode Plus starts a Plus run (both
            // in MainMenuScene.Themes.cs). Ranking is wired in MainMenuScene.Ranking.cs.
            var playBtn = MenuButton("PlayBtn", menuElements, "play", 0, () => _themeSelector.CheckPlayOrSelector());
            _shower.PlayBtn = playBtn;
            lineSelector.PlayTxt = playBtn.transform;
            lineSelector.PlayTmp = playBtn.GetComponentInChildren<TextMeshProUGUI>(true);

            var modeBtn = MenuButton("ModeBtn", menuElements, "mode", 1, () => _playModePlus.StartModePlus());
            // Starts inactive, and the glitch effect below is given this button.
            modeBtn.gameObject.SetActive(false);
            lineSelector.ModeTxt = modeBtn.transform;
            lineSelector.ModeTmp = modeBtn.GetComponentInChildren<TextMeshProUGUI>(true);

            var optionsBtn = MenuButton("OptionsBtn", menuElements, "options", 2, _shower.SelectOptionsWindow);
            lineSelector.OptionsTxt = optionsBtn.transform;
            lineSelector.OptionsTmp = optionsBtn.GetComponentInChildren<TextMeshProUGUI>(true);

            // The empty handler is replaced in BuildRanking, which removes all listeners before
            // adding GoToRanking.
            var rankingBtn = MenuButton("RankingBtn", menuElements, "ranking", 3, () => { });
            lineSelector.RankingTxt = rankingBtn.transform;
            lineSelector.RankingTmp = rankingBtn.GetComponentInChildren<TextMeshProUGUI>(true);

            // The exit popup manager is created later in BuildExitPopup, so CallExitPopup defers
            // reading it until the click.
            var exitBtn = SelectableButton("ExitBtn", menuElements, CallExitPopup(_shower));
            Localized("ExitText", exitBtn.transform, "exit");
            _shower.ExitButton = exitBtn.gameObject;
            // The result is not stored, but BuildExitPopup later fetches this component from
            // ExitButton with GetComponent, so it must be added here.
            Selector<UIOptionSelectorBase>(exitBtn);

            // Mode Plus shows as a glitching fake label until it is unlocked.
            var glitch = Ui<Image>("ModePlusGlitch", menuElements).gameObject.AddComponent<ModePlusGlitchEffect>();
            glitch.GlitchImage = glitch.GetComponent<Image>();
            glitch.GlitchBaseFrame = Placeholder<Sprite>("ModePlusGlitchBase");
            // Frames are named by index from zero: six glitch frames (ModePlusGlitch0 to
            // ModePlusGlitch5) and nine off frames.
            glitch.GlitchFrames = Sprites("ModePlusGlitch", 6);
            glitch.OffFrames = Sprites("ModePlusOff", 9);
            glitch.FakeModePlusText = Localized("FakeModePlusText", glitch.transform, "mode");
            glitch.ModePlusBtn = modeBtn.gameObject;
            glitch.PlaySelector = playBtn.GetComponent<UIOptionSelectorBase>();
            glitch.ModePlusSelector = modeBtn.GetComponent<UIOptionSelectorBase>();
            glitch.OptionsSelector = optionsBtn.GetComponent<UIOptionSelectorBase>();
            glitch.RankingSelector = rankingBtn.GetComponent<UIOptionSelectorBase>();
            _shower.ModePlusGlitchEffect = glitch;
        }

        private static void BuildOptionsWindow(Transform canvas)
        {
            var optionsManager = canvas.gameObject.AddComponent<OptionsManagerAlt>();
            _shower.OptionsManagerAlt = optionsManager;
            optionsManager.MainMenu = _shower;
            // Transform.Find looks only at direct children by name, so this relies on MenuButton
            // having created "OptionsBtn" directly under MenuElements.
            optionsManager.OptionsButton = _shower.MenuElements.transform.Find("OptionsBtn").GetComponent<Button>();
            optionsManager.OptionsMenuSelector = optionsManager.OptionsButton.GetComponent<UIOptionSelectorBase>();
            optionsManager.LogoutUser = _shower.MenuElements.GetComponent<LogoutUser>();

            // The backdrop is an Image kept fully transparent through Transparent.
            optionsManager.BlackBgOptions = Transparent(Ui<Image>("BlackBgOptions", canvas));
            optionsManager.BlackBgSecurityGo = UiNode("BlackBgSecurity", canvas, false);

            var window = UiNode("OptionsWindow", canvas, false).transform;
            optionsManager.Options = window.gameObject;
            optionsManager.OptionsWindowAnimator = window.gameObject.AddComponent<Animator>();
            Localized("SettingsTitle", window, "settings");

            // A guest may sign up from here; a user sees the security key and may log out.
            optionsManager.GuestSection = UiNode("GuestSignUpSection", window, false);
            Localized("GuestIntroMsg", optionsManager.GuestSection.transform, "guestIntroMsg");
            var createBtn = SelectableButton("CreateBtn", optionsManager.GuestSection.transform, optionsManager.TryCreateUser);
            Localized("CreateUserText", createBtn.transform, "createUser");

            optionsManager.SecKeySection = UiNode("SecKeySection", window);
            Localized("SecurityKeyTitle", optionsManager.SecKeySection.transform, "securityKeyShower");
            optionsManager.SecurityKeyText = Label("SecurityKeyText", optionsManager.SecKeySection.transform);
            Localized("SecurityKeyDescr", optionsManager.SecKeySection.transform, "securityKeyDescr");
            optionsManager.SecKeySectionSm = UiNode("SecKeySectionSm", window, false);
            optionsManager.SecurityKeyTextSm = Label("SecurityKeyTextSm", optionsManager.SecKeySectionSm.transform);

            // The empty handler is replaced in BuildShare, which also attaches ShareManager to
            // this button.
            var twitterBtn = SelectableButton("TwitterBtn", window, () => { });
            optionsManager.TwitterBtnTxt = Localized("TwitterBtnTxt", twitterBtn.transform, "twitterConnect");

            var backBtn = SelectableButton("OptionsBackBtn", window, optionsManager.CloseWindow);
            Localized("OptionsBackText", backBtn.transform, "back");
            optionsManager.OptionsBackSelector = Selector<UIOptionSelectorBase>(backBtn);
        }

        private static void BuildExitPopup(Transform canvas)
        {
            var exitManager = canvas.gameObject.AddComponent<PopupExitManager>();
            _shower.PopupExitManager = exitManager;
            // Both the shower and the options manager get the same exit popup manager instance.
            _shower.OptionsManagerAlt.PopupExitManager = exitManager;
            exitManager.MainMenu = _shower;
            // Depends on the selector that BuildMenuElements added to ExitBtn.
            exitManager.ExitButton = _shower.ExitButton.GetComponent<UIOptionSelectorBase>();
            exitManager.UsernameSelector = _shower.NameInputSelector;
            exitManager.BlackBgOptions = Transparent(Ui<Image>("BlackBgExit", canvas));

            var popup = UiNode("PopupExit", canvas, false);
            exitManager.PopupExitGame = popup;
            exitManager.PopupExitAnimator = popup.AddComponent<Animator>();
            Localized("ExitMsg", popup.transform, "exitMsg");
            // The Yes button's own listener does nothing; it carries an ExitGame component
            // instead.
            var yesBtn = SelectableButton("YesBtn", popup.transform, () => { });
            yesBtn.gameObject.AddComponent<ExitGame>();
            Localized("YesText", yesBtn.transform, "yes");
            var noBtn = SelectableButton("NoBtn", popup.transform, exitManager.CloseWindow);
            Localized("NoText", noBtn.transform, "no");
        }

        private static void BuildNotificationPopup(Transform canvas)
        {
            // One notification manager is shared by the shower and the options window;
            // BuildRanking and BuildShare later read the shower's reference.
            var popupManager = NotificationPopup(canvas);
            _shower.PopupNotificationManager = popupManager;
            _shower.OptionsManagerAlt.PopupNotificationManager = popupManager;
        }

        #region Shorthands

        //CloseColorBox with its default argument, as the inspector wires it
        private static UnityAction CloseColorBox(MainMenuShower shower)
        {
            return () => shower.CloseColorBox();
        }

        private static UnityAction CallExitPopup(MainMenuShower shower)
        {
            // Reads PopupExitManager at click time, because the shower has none yet when the exit
            // button is built.
            return () => shower.PopupExitManager.CallPopup();
        }

        private static Image Transparent(Image image)
        {
            // Color.clear has zero alpha, so the image draws nothing. The same image is returned
            // so the call can wrap Ui directly.
            image.color = Color.clear;
            return image;
        }

        //A main menu entry whose selection moves the line under its label
        private static Button MenuButton(string name, Transform parent, string key, int lineSelectorType, UnityAction onClick)
        {
            // The label's name is the button's name plus "Text", for example "PlayBtnText".
            var button = SelectableButton(name, parent, onClick);
            var label = Localized(name + "Text", button.transform, key);
            // Relies on Localized having attached a Localize component to the label; otherwise
            // GetComponent returns null and this line throws.
            label.gameObject.GetComponent<Localize>().MainMenu = true;

            var selector = Selector<UIMainMenuSelector>(button);
            selector.OptionText = label;
            // Searches inactive children too, because MenuElements is created inactive; the
            // selector is found only if it was created before this button.
            selector.LineSelector = parent.GetComponentInChildren<LineSelector>(true);
            // The callers pass 0 for Play, 1 for Mode, 2 for Options and 3 for Ranking.
            selector.LineSelectorType = lineSelectorType;
            return button;
        }

        private static List<Sprite> Sprites(string name, int count)
        {
            // Names run from name + 0 to name + (count - 1); a count of zero returns an empty
            // list.
            var sprites = new List<Sprite>();
            for (var i = 0; i < count; i++)
            {
                sprites.Add(Placeholder<Sprite>(name + i));
            }

            return sprites;
        }

        #endregion
    }
}
