using System.Collections.Generic;
using Audio_SFX;
using Game;
using Game.UI;
using Koreographer;
using Menus;
using Music;
using SonicBloom.Koreo;
using SonicBloom.Koreo.Players;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The SynchronizeSound scene (build index 2): the player taps in time with the sync clip (a
    /// steady 60 BPM beat, charts/sync.json); "AudioReferencer" carries the audio references, the
    /// SynchronizingController with its ClipController and the BeatCounter; the canvas holds the
    /// SynchScreen titles, the sync and menu zones of SynchMenuControls and the Continue button
    /// (SaveSynchState).
    /// </summary>
    internal static class SynchronizeSoundScene
    {
        /// <summary>
        /// Seconds between the first tap and the start of the sync clip: the first titles fade out
        /// meanwhile.
        /// </summary>
        private const float SongDelay = 1f;

        public static void Build()
        {
            var synchClip = Koreography.Load("charts/sync.json");

            // The Koreographer comes first: SynchronizingController reads its first Koreography at
            // Start.
            Node("Koreographer").AddComponent<SonicBloom.Koreo.Koreographer>().LoadedKoreography.Add(synchClip);

            var musicPlayerObject = Node("MusicPlayer");
            var musicSource = musicPlayerObject.AddComponent<AudioSource>();
            var musicPlayer = musicPlayerObject.AddComponent<SimpleMusicPlayer>();

            Node("EventSystem").AddComponent<EventSystem>();
            Node("MenuSelectionsManager").AddComponent<MenuSelectionsManager>();
            var loadScene = Node("LoadScene").AddComponent<LoadScene>();

            // ClipController reads the active song's Koreography and audio source from these.
            var referencer = Node("Referencer");
            var objectReference = referencer.AddComponent<ObjectReference>();
            var themeReferencer = referencer.AddComponent<ThemeReferencer>();
            themeReferencer.KoreographyThemes = new List<Koreography> { synchClip };
            themeReferencer.AudioCom = new List<AudioSource> { musicSource };
            var nextTheme = referencer.AddComponent<NextTheme>();
            nextTheme.ObjectReference = objectReference;
            nextTheme.ThemeReferencer = themeReferencer;

            var audioReferencer = Node("AudioReferencer");
            var audioReference = audioReferencer.AddComponent<AudioReference>();
            audioReference.MusicPlayer = musicPlayer;
            audioReference.SynchClip = synchClip;
            audioReference.SongDelay = SongDelay;
            var clipController = audioReferencer.AddComponent<ClipController>();
            clipController.ThemeReferencer = themeReferencer;
            clipController.NextTheme = nextTheme;
            var synchronizingController = audioReferencer.AddComponent<SynchronizingController>();
            var beatCounter = audioReferencer.AddComponent<BeatCounter>();

            objectReference.AudioReference = audioReference;
            objectReference.SynchronizingController = synchronizingController;
            objectReference.BeatCounter = beatCounter;

            var canvas = UiNode("Canvas", null).transform;
            var synchScreen = BuildTitles(canvas, synchronizingController);

            // The sync zone: the area the taps belong to, its selector and the spot the beat marks
            // drop from.
            var synchArea = UiNode("SynchArea", canvas).transform;
            var synchDarkArea = Ui<Image>("SynchDarkArea", synchArea);
            var synchAreaButton = synchDarkArea.gameObject.AddComponent<Button>();
            var synchButton = Selector("SynchButton", synchArea);
            synchButton.StartSelected = true;
            Localized("SynchButtonLabel", synchButton.transform, "synchBtn");
            var beatButton = UiNode("BeatButton", synchArea).transform;
            var beatHolder = UiNode("BeatHolder", synchArea);

            // The menu zone: Exit and Continue.
            var menuArea = UiNode("MenuArea", canvas).transform;
            var menuDarkArea = Ui<Image>("MenuDarkArea", menuArea);
            var menuAreaButton = menuDarkArea.gameObject.AddComponent<Button>();
            var exitButton = Selector("ExitButton", menuArea);
            Localized("ExitLabel", exitButton.transform, "exit");
            exitButton.ThisButton.onClick.AddListener(() => loadScene.LoadNewScene("MainMenuScene"));

            var continueButton = Selector("ContinueButton", menuArea);
            // SynchronizingController enables the selector when Continue shows: the button it made
            // interactable stays so.
            continueButton.IgnoreEnable = true;
            continueButton.SelectLeft = synchButton;
            continueButton.SelectRight = exitButton;
            var continueImage = continueButton.gameObject.AddComponent<Image>();
            var continueImgAnimator = UiNode("ContinueImg", continueButton.transform).AddComponent<Animator>();
            var saveSynchState = continueButton.gameObject.AddComponent<SaveSynchState>();
            saveSynchState.ContinueImage = continueImage;
            saveSynchState.ContinueActive = Placeholder<Sprite>("continue_active");
            saveSynchState.ContinueHover = Placeholder<Sprite>("continue_hover");
            saveSynchState.ContinueDisabled = Placeholder<Sprite>("continue_disabled");
            saveSynchState.SynchronizingController = synchronizingController;
            saveSynchState.LoadScene = loadScene;
            saveSynchState.ButtonSelector = continueButton;
            continueButton.ThisButton.onClick.AddListener(saveSynchState.SynchClick);

            var synchMenuControls = canvas.gameObject.AddComponent<SynchMenuControls>();
            synchMenuControls.MenuDarkArea = menuDarkArea;
            synchMenuControls.SynchDarkArea = synchDarkArea;
            synchMenuControls.MenuAreaButton = menuAreaButton;
            synchMenuControls.SynchAreaButton = synchAreaButton;
            synchMenuControls.ExitButton = exitButton;
            synchMenuControls.ContinueButton = continueButton;
            // The pointer coming over a zone makes it the active one, as Down and Up do.
            ZoneHover(menuArea, SynchMenuControls.Zones.MENU, synchDarkArea, menuDarkArea, synchMenuControls);
            ZoneHover(synchArea, SynchMenuControls.Zones.SYNCH, menuDarkArea, synchDarkArea, synchMenuControls);

            synchronizingController.DelayValue = synchScreen.DelayValue;
            synchronizingController.ExitBtnSelector = exitButton;
            synchronizingController.SynchBtnSelector = synchButton;
            synchronizingController.ContinueBtnSelector = continueButton;
            synchronizingController.ContinueBtn = continueButton.ThisButton;
            synchronizingController.ContinueBtnImage = continueImage;
            synchronizingController.ContinueImgAnimator = continueImgAnimator;
            synchronizingController.BeatRepresentationPrefab = BeatMark("BeatRepresentation");
            synchronizingController.BeatAssistancePrefab = BeatMark("BeatAssistance");
            synchronizingController.BeatHolder = beatHolder;
            synchronizingController.BeatBtn = beatButton;
            synchronizingController.SynchScreen = synchScreen;
        }

        /// <summary>
        /// The titles of both parts, the delay shown and the success title.
        /// </summary>
        private static SynchScreen BuildTitles(Transform canvas, SynchronizingController synchronizingController)
        {
            var synchScreen = UiNode("SynchScreen", canvas).AddComponent<SynchScreen>();
            var screen = synchScreen.transform;
            synchScreen.SynchronizingController = synchronizingController;

            var firstTitles = UiNode("FirstTitles", screen);
            synchScreen.FirstTitleGo = firstTitles;
            synchScreen.FirstTitle = Label("FirstTitle", firstTitles.transform);
            synchScreen.FirstTitleCalibrate = Localized("FirstTitleCalibrate", firstTitles.transform, "synchFirstTitlePc2");
            synchScreen.FirstTitleMobile = Localized("FirstTitleMobile", firstTitles.transform, "synchFirstTitleMobile");
            synchScreen.FirstAttackIcon = Ui<Image>("FirstAttackIcon", firstTitles.transform);

            var secondTitles = UiNode("SecondTitles", screen, false);
            synchScreen.ScndTitlesGo = secondTitles;
            synchScreen.ScndTitle = Label("ScndTitle", secondTitles.transform);
            synchScreen.ScndSubtitle = Localized("ScndSubtitle", secondTitles.transform, "synchFollowBeat");
            synchScreen.SecondAttackIcon = Ui<Image>("SecondAttackIcon", secondTitles.transform);

            var secondTitlesMobile = UiNode("SecondTitlesMobile", screen, false);
            synchScreen.ScndTitleMobile = secondTitlesMobile;
            synchScreen.ScndTitleMobile2 = Localized("ScndTitleMobile", secondTitlesMobile.transform, "synchScndTitleMobile");
            synchScreen.ScndSubtitleMobile = Localized("ScndSubtitleMobile", secondTitlesMobile.transform, "synchFollowBeat");

            synchScreen.DelayValue2 = Localized("DelayLabel", screen, "delay");
            synchScreen.DelayValue = Label("DelayValue", screen, "0");
            synchScreen.SuccessTitle = Localized("SuccessTitle", screen, "synchFinished");
            synchScreen.XSymbol = Label("XSymbol", screen, "X");
            return synchScreen;
        }

        /// <summary>
        /// A menu button with its selector, the collider its OnMouseEnter needs, and its sounds.
        /// </summary>
        private static UIButtonSelector Selector(string name, Transform parent)
        {
            var button = Ui<Button>(name, parent);
            var soundEffect = button.gameObject.AddComponent<SoundEffect>();
            soundEffect.EffectToLaunchOnHover = "";
            soundEffect.EffectToLaunchOnClick = "";
            PointerCollider(button.gameObject);
            var selector = button.gameObject.AddComponent<UIButtonSelector>();
            selector.ThisButton = button;
            selector.SoundEffect = soundEffect;
            return selector;
        }

        /// <summary>
        /// The MouseHoverActivation of a zone: the zone it activates and the dark and clear areas it
        /// hands to SynchMenuControls.SwitchActiveZone.
        /// </summary>
        private static void ZoneHover(Transform zone, SynchMenuControls.Zones zoneToActive, Image darkArea,
            Image transparentArea, SynchMenuControls synchMenuControls)
        {
            var hover = zone.gameObject.AddComponent<MouseHoverActivation>();
            hover.ZoneToActive = zoneToActive;
            hover.DarkArea = darkArea;
            hover.TransparentArea = transparentArea;
            hover.SynchControls = synchMenuControls;
        }

        /// <summary>
        /// The template of a beat mark dropped on a tap (SynchBeatAnimation plays its animator).
        /// </summary>
        private static GameObject BeatMark(string name)
        {
            var mark = Node(name);
            mark.AddComponent<Animator>();
            mark.AddComponent<SynchBeatAnimation>();
            return Template(mark);
        }
    }
}
