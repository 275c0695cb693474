/*
 * Builds the main menu's settings UI: the rows of the touch options window, the desktop options
 * window with its own OptionsManager, and the controls remapping panel laid over a Rewired
 * ControlMapper. BuildOptions runs the desktop build first, because the OptionsManager it returns
 * is handed to every touch row. Both windows take shared pieces from the class's _shower, so
 * _shower and its OptionsManagerAlt (with its Options window, backgrounds and popup managers) must
 * be filled before BuildOptions is called. The dropdowns and the fullscreen toggle are recorded on
 * the scene's ObjectReference. The controls panel gives each RemapActions entry a
 * ControlMapButton, fills the glyph sprite lists and routes the mapper's events to
 * EventDispatcher.
 */
using System.Collections.Generic;
using Audio_SFX;
using core;
using Game;
using Game.UI;
using Menus;
using Menus.Buttons;
using Rewired;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The settings of the main menu. The touch options window ("OptionsWindow",
    /// which OptionsManagerAlt opens) gets the language dropdown "LanguageMobileDropdown", the music
    /// and effects sliders ("MusicOption"/"MusicSlider", "SfxOption"/"SfxSlider"), the fullscreen
    /// toggle ("FullscreenBtn"/"FullscreenToggle") and "ApplyOptionsBtn". The desktop window
    /// ("DesktopOptionsWindow", OptionsManager) holds "LanguageDropdown", "ResolutionDropdown" and
    /// "ControlsBtn", which opens the controls panel: "MainAttackBtn", "DualAttackBtn",
    /// "PauseMapBtn", "ControlsApplyBtn", "ControlsResetBtn", "ControlsBackBtn", over the Rewired
    /// "ControlMapper" (InputTypesRoot: child 1 the keyboard rows, child 2 the controller rows).
    /// </summary>
    internal static partial class MainMenuScene
    {
        /// <summary>
        /// The remappable actions in the panel's row order (ControlMapButton.ActionId): label key
        /// and Rewired action id.
        /// </summary>
        private static readonly (string Key, int ActionId, string Name)[] RemapActions =
        {
            ("mainAttack", 0, "MainAttackBtn"),
            ("dualAttack", 11, "DualAttackBtn"),
            ("pauseControl", 3, "PauseMapBtn")
        };

        /// <summary>
        /// Glyph sprite names: the lowercased Rewired key names ControlMapButton looks up.
        /// </summary>
        private static readonly string[] KeyGlyphNames =
        {
            "space", "return", "escape", "tab", "backspace", "delete", "insert", "home", "end",
            "page up", "page down", "up arrow", "down arrow", "left arrow", "right arrow",
            "slash", "backslash", "asterisk", "keypad +", "keypad -", "keypad .", "-", ",", ".", ";",
            "'", "`", "[", "]"
        };

        /// <summary>
        /// The same names serve the Xbox, Sony, Steam and Switch lists below, so each family gets
        /// the same 14 sprites in the same order.
        /// </summary>
        private static readonly string[] PadGlyphNames =
        {
            "a", "b", "x", "y", "l1", "r1", "l2", "r2", "start", "back", "left stick", "right stick",
            "left stick button", "right stick button"
        };

        /// <summary>
        /// The order matters. The desktop window creates the OptionsManager and stores it on
        /// _shower, and only then are the touch rows built into OptionsManagerAlt's existing
        /// Options window, each pointing at that same manager.
        /// </summary>
        private static void BuildOptions(Transform canvas, ObjectReference objectReference)
        {
            var optionsManager = BuildDesktopOptionsWindow(canvas, objectReference);
            _shower.OptionsManager = optionsManager;
            BuildTouchOptions(_shower.OptionsManagerAlt.Options.transform, optionsManager, objectReference);
        }

        #region Touch window

        /// <summary>
        /// Every touch control gets the desktop OptionsManager, so both windows report their
        /// changes to a single manager.
        /// </summary>
        private static void BuildTouchOptions(Transform window, OptionsManager optionsManager, ObjectReference objectReference)
        {
            var languageRow = OptionRow("LanguageOption", window, "language");
            var languageDropdown = Dropdown("LanguageMobileDropdown", languageRow);
            var language = languageDropdown.gameObject.AddComponent<LanguageValueChanged>();
            // The selector and button come from the row that OptionRow built, not from the
            // dropdown.
            language.Selector = languageRow.GetComponent<UIOptionSelectorBase>();
            language.SelectorButton = languageRow.GetComponent<Button>();
            language.OptionsManager = optionsManager;
            // Find relies on OptionRow having made a child named "SelectorGraphic". If that child
            // is renamed, Find returns null and reading .gameObject throws.
            language.SelectorGraphic = languageRow.Find("SelectorGraphic").gameObject;
            // This is kept apart from LanguageDropdown, which the desktop window records, so the
            // ObjectReference holds both language dropdowns.
            objectReference.LanguageMobileDropdown = languageDropdown;

            Localized("AudioOptionsTitle", window, "audioOptions");
            // The rows are stacked 2 units apart: music at 0, effects at -2, fullscreen at -4.
            // Each collider is 4 by 1, so a 1-unit gap separates neighbouring rows.
            VolumeSlider("Music", window, "musicOpt", SliderControl.AudioType.MUSIC, optionsManager, 0f);
            VolumeSlider("Sfx", window, "sound", SliderControl.AudioType.SFX, optionsManager, -2f);

            // The row's button flips the checkbox once the pointer has come over the row (a collider
            // below the sliders); the toggle itself takes no clicks of its own.
            var fullscreenRow = OptionRow("FullscreenBtn", window, "fullscreen");
            // This sets the world position, not the local one, so the height is the same whatever
            // the window's own offset is.
            fullscreenRow.position = new Vector3(0f, -4f, 0f);
            fullscreenRow.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f);
            // The toggle sits under the row, which supplies the selector and graphic read below.
            var fullscreenToggle = Ui<Toggle>("FullscreenToggle", fullscreenRow);
            var toggleFullscreen = fullscreenToggle.gameObject.AddComponent<ToggleFullscreen>();
            toggleFullscreen.Selector = fullscreenRow.GetComponent<UIOptionSelectorBase>();
            toggleFullscreen.SelectorGraphic = fullscreenRow.Find("SelectorGraphic").gameObject;
            // A click on the row's button reaches the toggle only through this listener.
            fullscreenRow.GetComponent<Button>().onClick.AddListener(toggleFullscreen.MouseClick);
            // The ObjectReference field name is spelled as the component declares it.
            objectReference.FullscrenToggle = fullscreenToggle;

            // The click action is empty. Anything this button does comes from the
            // ApplyOptionsChanges component added next.
            var applyBtn = SelectableButton("ApplyOptionsBtn", window, () => { });
            applyBtn.gameObject.AddComponent<ApplyOptionsChanges>();
            Localized("ApplyOptionsText", applyBtn.transform, "applyControl");
        }

        //A music or effects row: its selector is chosen by the pointer coming over it (a collider
        //at the row's height), then left and right move the slider by a tenth
        private static void VolumeSlider(string name, Transform window, string key, SliderControl.AudioType audioType,
            OptionsManager optionsManager, float height)
        {
            // The row name gets "Option" appended, so "Music" gives "MusicOption" and its title
            // "MusicOptionTitle".
            var row = OptionRow(name + "Option", window, key);
            row.position = new Vector3(0f, height, 0f);
            row.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f);

            var slider = Ui<Slider>(name + "Slider", row);
            // Fill and Handle are plain children of the slider. They are handed to SliderControl,
            // not to the Slider itself.
            var fill = UiNode("Fill", slider.transform).GetComponent<RectTransform>();
            var handle = UiNode("Handle", slider.transform).GetComponent<RectTransform>();
            var control = slider.gameObject.AddComponent<SliderControl>();
            control.AudioToHandle = audioType;
            control.Selector = row.GetComponent<UIOptionSelectorBase>();
            control.SelectorButton = row.GetComponent<Button>();
            control.Options = optionsManager;
            control.FillRect = fill;
            control.HandleRect = handle;
            control.SelectorGraphic = row.Find("SelectorGraphic").gameObject;
            // The lambda drops the slider's new value, so SoundOnValueChanged gets no argument on
            // each change.
            slider.onValueChanged.AddListener(_ => control.SoundOnValueChanged());
        }

        #endregion

        #region Desktop window

        /// <summary>
        /// OptionsManager is added on the canvas itself. It takes the options button, selector,
        /// black backgrounds and logout from OptionsManagerAlt, and the popup managers from
        /// _shower, so both managers drive the same shared pieces.
        /// </summary>
        private static OptionsManager BuildDesktopOptionsWindow(Transform canvas, ObjectReference objectReference)
        {
            var alt = _shower.OptionsManagerAlt;
            var optionsManager = canvas.gameObject.AddComponent<OptionsManager>();
            optionsManager.MainMenu = _shower;
            optionsManager.OptionsButton = alt.OptionsButton;
            optionsManager.OptionsMenuSelector = alt.OptionsMenuSelector;
            optionsManager.BlackBgOptions = alt.BlackBgOptions;
            optionsManager.BlackBgSecurityGo = alt.BlackBgSecurityGo;
            optionsManager.PopupExitManager = _shower.PopupExitManager;
            optionsManager.PopupNotificationManager = _shower.PopupNotificationManager;
            optionsManager.LogoutUser = alt.LogoutUser;

            // Options and OptionsWindowAnimator both refer to this one window object.
            var window = UiNode("DesktopOptionsWindow", canvas, false).transform;
            optionsManager.Options = window.gameObject;
            optionsManager.OptionsWindowAnimator = window.gameObject.AddComponent<Animator>();
            Localized("DesktopSettingsTitle", window, "settings");

            optionsManager.GuestSection = UiNode("DesktopGuestSection", window, false);
            // The create-user button under the guest section calls OptionsManager.TryCreateUser on
            // click.
            var createBtn = SelectableButton("DesktopCreateBtn", optionsManager.GuestSection.transform, optionsManager.TryCreateUser);
            Localized("DesktopCreateUserText", createBtn.transform, "createUser");
            // There are two security key sections, a regular one and "Sm", each with its own text
            // label. Only the "Sm" one is built with the false argument.
            optionsManager.SecKeySection = UiNode("DesktopSecKeySection", window);
            optionsManager.SecurityKeyText = Label("DesktopSecurityKeyText", optionsManager.SecKeySection.transform);
            optionsManager.SecKeySectionSm = UiNode("DesktopSecKeySectionSm", window, false);
            optionsManager.SecurityKeyTextSm = Label("DesktopSecurityKeyTextSm", optionsManager.SecKeySectionSm.transform);
            // This label is placed straight on the window, outside both sections.
            optionsManager.TwitterBtnTxt = Label("DesktopTwitterBtnTxt", window);

            // The row is built the same way as the touch language row but under its own names. Its
            // dropdown becomes LanguageDropdown.
            var languageRow = OptionRow("DesktopLanguageOption", window, "language");
            var languageDropdown = Dropdown("LanguageDropdown", languageRow);
            var language = languageDropdown.gameObject.AddComponent<LanguageValueChanged>();
            language.Selector = languageRow.GetComponent<UIOptionSelectorBase>();
            language.SelectorButton = languageRow.GetComponent<Button>();
            language.OptionsManager = optionsManager;
            language.SelectorGraphic = languageRow.Find("SelectorGraphic").gameObject;
            objectReference.LanguageDropdown = languageDropdown;

            var resolutionRow = OptionRow("ResolutionOption", window, "resolution");
            var resolutionDropdown = Dropdown("ResolutionDropdown", resolutionRow);
            var resolution = resolutionDropdown.gameObject.AddComponent<ResolutionValueChanged>();
            resolution.Selector = resolutionRow.GetComponent<UIOptionSelectorBase>();
            resolution.SelectorButton = resolutionRow.GetComponent<Button>();
            resolution.OptionsManager = optionsManager;
            // A ScaleManager node is created under the canvas just for the resolution control.
            resolution.ScaleManager = Node("ScaleManager", canvas).AddComponent<ScaleManager>();
            resolution.SelectorGraphic = resolutionRow.Find("SelectorGraphic").gameObject;
            // OptionsManager also keeps the resolution row's selector, button and dropdown object,
            // so it holds the same references as the row's component.
            optionsManager.ResolutionsSelector = resolution.Selector;
            optionsManager.ResolutionsButton = resolution.SelectorButton;
            optionsManager.ResolutionsDropdown = resolutionDropdown.gameObject;
            objectReference.ResolutionDropdown = resolutionDropdown;

            // OptionsManager keeps the selectors of the Controls and Back buttons as
            // ControlsMenuSelector and OptionsBackSelector.
            var controlsBtn = SelectableButton("ControlsBtn", window, optionsManager.OpenControls);
            Localized("ControlsText", controlsBtn.transform, "controls");
            optionsManager.ControlsMenuSelector = Selector<UIOptionSelectorBase>(controlsBtn);

            var backBtn = SelectableButton("DesktopOptionsBackBtn", window, optionsManager.CloseWindow);
            Localized("DesktopOptionsBackText", backBtn.transform, "back");
            optionsManager.OptionsBackSelector = Selector<UIOptionSelectorBase>(backBtn);

            // This runs last. The panel's buttons call OptionsManager.CloseControls and read
            // fields set above, and the panel root goes inside this window.
            BuildControlsPanel(canvas, window, optionsManager);
            return optionsManager;
        }

        #endregion

        #region Controls panel

        /// <summary>
        /// The visible panel goes under the desktop window, while the Rewired mapper object goes
        /// under the canvas. ControlsMapperReference connects the two.
        /// </summary>
        private static void BuildControlsPanel(Transform canvas, Transform window, OptionsManager optionsManager)
        {
            var controlsRoot = UiNode("ControlsRoot", window, false).transform;
            optionsManager.ControlsRoot = controlsRoot.gameObject;
            optionsManager.BlueBgControls = Ui<Image>("BlueBgControls", controlsRoot);
            var panel = UiNode("ControlsPanel", controlsRoot, false).transform;
            optionsManager.ControlsPanel = panel.gameObject;
            // The scaler sits on the root but is told to act on the inner panel transform.
            var scaler = controlsRoot.gameObject.AddComponent<ControlsScaler>();
            scaler.MyTransform = panel;
            optionsManager.ControlsScaler = scaler;

            var mapperObject = BuildRewiredMapper(canvas);
            var mapperReference = Node("ControlsMapperReference", canvas).AddComponent<ControlsMapperReference>();
            mapperReference.ControlMapper = mapperObject.gameObject;
            mapperReference.MapperClass = mapperObject;
            // This name has to match the node created in BuildRewiredMapper.
            mapperReference.InputTypesRoot = mapperObject.transform.Find("InputTypesRoot");
            mapperReference.MapperCanvas = mapperObject.transform;
            // The two ButtonInfo objects differ only by identifier: "Apply" and "Revert".
            mapperReference.ApplyButtonAction = MapperButton("ApplyButtonInfo", mapperObject.transform, "Apply");
            // The Reset button discards the changes not yet applied: it goes back to the saved
            // bindings, which ControlMapButton's ResetValues shows again (its glyphs at opening).
            mapperReference.RevertButtonAction = MapperButton("RevertButtonInfo", mapperObject.transform, "Revert");
            // A "_gamemanager" object with Game.InputManager must be active in the scene when this
            // runs. Otherwise Find returns null and GetComponent throws.
            mapperReference.InputManager = GameObject.Find("_gamemanager").GetComponent<Game.InputManager>();
            // The keyboard list holds 77 sprites: 26 letters, 10 digits, 12 function keys and the
            // 29 KeyGlyphNames. The mouse list stays empty.
            mapperReference.KeyboardGlyphs = Glyphs(KeyboardGlyphNamesAll());
            mapperReference.MouseGlyphs = new List<Sprite>();
            mapperReference.XboxGlyphs = Glyphs(PadGlyphNames);
            mapperReference.SonyGlyphs = Glyphs(PadGlyphNames);
            mapperReference.SteamGlyphs = Glyphs(PadGlyphNames);
            mapperReference.SwitchGlyphs = Glyphs(PadGlyphNames);

            // Nothing in the game raises the remap events the panel listens to; the mapper's own
            // events bring them, as the game's copy of the plug-in did.
            mapperObject.InputAssignedEvent += (field, label) => EventDispatcher.OnKeyRemapped(label);
            // The method group subscribes OnRemapReset directly to the restore event.
            mapperObject.MapsRestoredEvent += EventDispatcher.OnRemapReset;

            // ControlsMapper sits on the panel root, next to the ControlsScaler.
            var mapper = controlsRoot.gameObject.AddComponent<ControlsMapper>();
            mapper.ControlsMapperPanel = panel.gameObject;
            Localized("KeyboardTitle", panel, "keyboardTitle");
            Localized("ControllerTitle", panel, "controllerTitle");
            // The panel opens with the keyboard side clear and the controller side dimmed by
            // half-opaque black. Only the PC icon starts visible, since the pad icon also goes
            // through Transparent.
            mapper.KeyboardDarkOverlay = Transparent(Ui<Image>("KeyboardDarkOverlay", panel));
            mapper.ControllerDarkOverlay = Ui<Image>("ControllerDarkOverlay", panel);
            mapper.ControllerDarkOverlay.color = new Color(0f, 0f, 0f, 0.5f);
            mapper.PCIcon = Ui<Image>("PCIcon", panel);
            mapper.PadIcon = Transparent(Ui<Image>("PadIcon", panel));
            mapper.BackRaycastDetection = Ui<Image>("BackRaycastDetection", panel);
            mapper.EmptyIcon = Placeholder<Sprite>("EmptyIcon");
            mapper.XboxSprite = Placeholder<Sprite>("XboxIcon");
            mapper.SonySprite = Placeholder<Sprite>("SonyIcon");
            mapper.SteamSprite = Placeholder<Sprite>("SteamIcon");
            mapper.SwitchSprite = Placeholder<Sprite>("SwitchIcon");
            // OptionsManager and ControlsMapper share these two overlay images.
            optionsManager.KeyboardDarkOverlay = mapper.KeyboardDarkOverlay;
            optionsManager.ControllerDarkOverlay = mapper.ControllerDarkOverlay;

            // One hidden prompt pair is built for the whole panel. Each ControlMapButton below
            // gets the same two rects.
            var anyKeyText = Localized("AnyKeyText", panel, "anyKey");
            anyKeyText.gameObject.SetActive(false);
            var anyButtonText = Localized("AnyButtonText", panel, "anyButton");
            anyButtonText.gameObject.SetActive(false);

            for (var i = 0; i < RemapActions.Length; i++)
            {
                var button = SelectableButton(RemapActions[i].Name, panel, () => { });
                Localized(RemapActions[i].Name + "Text", button.transform, RemapActions[i].Key);
                var mapButton = button.gameObject.AddComponent<ControlMapButton>();
                // ActionId is the row index, not the Rewired id. DualAttackBtn gets 1, while its
                // InputFieldInfo rows in BuildRewiredMapper carry 11.
                mapButton.ActionId = i;
                mapButton.ThisButton = button;
                mapButton.RaycastDetection = button.GetComponent<Image>();
                mapButton.ButtonSelector = Selector<UIOptionSelectorBase>(button);
                mapButton.OptionsManager = optionsManager;
                mapButton.ControlsMapper = mapper;
                mapButton.AnyKeyText = anyKeyText.rectTransform;
                mapButton.AnyButtonText = anyButtonText.rectTransform;
                // Each button has its own keyboard and pad labels and sprites. The shared prompts
                // are the only parts the buttons share.
                mapButton.KButtonText = Label("KeyText", button.transform);
                mapButton.CButtonText = Label("PadText", button.transform);
                mapButton.KeySprite = Ui<Image>("KeySprite", button.transform);
                mapButton.ButtonSprite = Ui<Image>("PadSprite", button.transform);
                // The first row, main attack, is the selector that OptionsManager keeps as
                // MainAttackButtonSelector.
                if (i == 0) optionsManager.MainAttackButtonSelector = mapButton.ButtonSelector;
            }

            // The Apply and Reset buttons have empty click actions. Their behaviour comes from the
            // HandleControlsMappingChanges components added by MappingChanges.
            var applyBtn = SelectableButton("ControlsApplyBtn", panel, () => { });
            mapper.ApplyText = Localized("ControlsApplyText", applyBtn.transform, "applyControl");
            mapper.ApplyImage = applyBtn.GetComponent<Image>();
            mapper.ApplyGuideL = Ui<Image>("ApplyGuideL", applyBtn.transform);
            mapper.ApplyGuideR = Ui<Image>("ApplyGuideR", applyBtn.transform);
            mapper.ApplyBtnComponent = applyBtn;
            mapper.ApplyBtnSound = applyBtn.GetComponent<SoundEffect>();
            mapper.ApplyButton = Selector<UIOptionSelectorBase>(applyBtn);
            var resetBtn = SelectableButton("ControlsResetBtn", panel, () => { });
            Localized("ControlsResetText", resetBtn.transform, "resetControls");
            mapper.ResetButton = Selector<UIOptionSelectorBase>(resetBtn);
            var backBtn = SelectableButton("ControlsBackBtn", panel, optionsManager.CloseControls);
            Localized("ControlsBackText", backBtn.transform, "back");
            mapper.BackButtonSelector = Selector<UIOptionSelectorBase>(backBtn);
            // Confirm and Back are the same selector.
            mapper.ConfirmButtonSelector = mapper.BackButtonSelector;
            optionsManager.ControlsBackSelector = mapper.BackButtonSelector;

            // These calls must follow the Back button's setup, because MappingChanges copies
            // mapper.BackButtonSelector. Done earlier, BackButton would stay unset.
            MappingChanges(applyBtn, mapper, false);
            MappingChanges(resetBtn, mapper, true);

            // Nothing is pending when the panel opens: Apply starts off, as SwitchApplyAndResetState(false) leaves it.
            applyBtn.interactable = false;
            // The Apply image stops taking raycasts while it is disabled, so pointer hovering
            // cannot pick it.
            mapper.ApplyImage.raycastTarget = false;
            mapper.ApplyBtnSound.EffectToLaunchOnClick = mapper.ApplyDisabledSound;
        }

        //The Rewired mapper: InputTypesRoot's child 1 lists the keyboard rows, child 2 the
        //controller rows, each row's child 0 the binding field with its Text
        private static ControlMapper BuildRewiredMapper(Transform canvas)
        {
            // The mapper object gets the false argument, like the panel and window above.
            var mapperObject = UiNode("ControlMapper", canvas, false);
            var mapper = mapperObject.AddComponent<ControlMapper>();
            var inputTypesRoot = UiNode("InputTypesRoot", mapperObject.transform).transform;
            // Header is created first so that it becomes child 0. That puts KeyboardActions at
            // child 1 and ControllerActions at child 2, as the controls panel expects.
            UiNode("Header", inputTypesRoot);
            var lists = new[] { UiNode("KeyboardActions", inputTypesRoot).transform, UiNode("ControllerActions", inputTypesRoot).transform };
            // This runs parallel to lists: index 0 holds keyboard rows and index 1 joystick rows.
            var types = new[] { ControllerType.Keyboard, ControllerType.Joystick };
            for (var l = 0; l < lists.Length; l++)
            {
                foreach (var action in RemapActions)
                {
                    // Each list gets one row per RemapActions entry in the same order, so the
                    // keyboard and controller lists line up row by row.
                    var row = UiNode(action.Key + "Row", lists[l]).transform;
                    // The field is the row's first child, child 0, which is where the binding
                    // field is expected to be.
                    var field = Ui<InputFieldInfo>("InputField", row);
                    field.actionId = action.ActionId;
                    field.controllerType = types[l];
                    // The Text sits under the field and shows the binding.
                    Ui<Text>("Text", field.transform);
                }
            }

            return mapper;
        }

        /// <summary>
        /// This wraps a ButtonInfo under the mapper with the identifier the mapper matches its
        /// buttons by.
        /// </summary>
        private static ButtonInfo MapperButton(string name, Transform parent, string identifier)
        {
            var info = Ui<ButtonInfo>(name, parent);
            info.identifier = identifier;
            return info;
        }

        /// <summary>
        /// The Apply and Reset handlers differ only by IsReset. Both read the mapper's Back
        /// selector and the button's own selector and Image.
        /// </summary>
        private static void MappingChanges(Button button, ControlsMapper mapper, bool isReset)
        {
            var changes = button.gameObject.AddComponent<HandleControlsMappingChanges>();
            changes.ThisButton = button;
            changes.IsReset = isReset;
            changes.MapperClass = mapper;
            changes.BackButton = mapper.BackButtonSelector;
            changes.Selector = button.GetComponent<UIOptionSelectorBase>();
            changes.RaycastDetection = button.GetComponent<Image>();
        }

        /// <summary>
        /// The order is a–z, 0–9, f1–f12, then KeyGlyphNames, which gives 77 names. The names are
        /// produced lazily as Glyphs walks them.
        /// </summary>
        private static IEnumerable<string> KeyboardGlyphNamesAll()
        {
            for (var c = 'a'; c <= 'z'; c++) yield return c.ToString();
            for (var d = 0; d <= 9; d++) yield return d.ToString();
            for (var f = 1; f <= 12; f++) yield return "f" + f;
            foreach (var name in KeyGlyphNames) yield return name;
        }

        /// <summary>
        /// This makes one placeholder sprite per name, in order, so a sprite's index follows its
        /// name's position in the list.
        /// </summary>
        private static List<Sprite> Glyphs(IEnumerable<string> names)
        {
            var glyphs = new List<Sprite>();
            foreach (var name in names)
            {
                glyphs.Add(Placeholder<Sprite>(name));
            }

            return glyphs;
        }

        #endregion

        #region Shorthands

        //An option row: its title, the button and selector that choose it, and the selector
        //graphic (shown, so the row's control takes the pointer)
        private static Transform OptionRow(string name, Transform parent, string titleKey)
        {
            // The button's click does nothing on its own. Rows act through the components their
            // callers add and through the listeners they attach.
            var button = SelectableButton(name, parent, () => { });
            // The returned selector is dropped. Callers find it again with
            // GetComponent<UIOptionSelectorBase> on the row.
            Selector<UIOptionSelectorBase>(button);
            // Callers locate this child by name with Find.
            UiNode("SelectorGraphic", button.transform);
            // The title is named after the row, for example "LanguageOption" gives
            // "LanguageOptionTitle".
            Localized(name + "Title", button.transform, titleKey);
            return button.transform;
        }

        //A dropdown showing its chosen option in a caption text
        private static TMP_Dropdown Dropdown(string name, Transform parent)
        {
            var dropdown = Ui<TMP_Dropdown>(name, parent);
            // The caption label is a child of the dropdown and carries the dropdown's name plus
            // "Caption".
            dropdown.captionText = Label(name + "Caption", dropdown.transform);
            return dropdown;
        }

        #endregion
    }
}
