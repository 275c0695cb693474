using System.Collections.Generic;
using Code.Scripts.Game.UI;
using Game;
using Game.UI;
using Menus;
using Music;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Tutorial scene (build index 7): the Sonar scene's radar playing the four tutorial spins
    /// (charts theme14 to theme17, listed as the scene's themes 0 to 3, which TutorialManager
    /// steps through), the TutorialDetector ahead of the metronome line that starts each note's
    /// countdown, the TutorialManager with its radar sprites and arrow, and the TutorialReference
    /// with the countdown, prompts, stage circles and help box.
    /// </summary>
    internal static class TutorialScene
    {
        /// <summary>The tutorial's charts are the themes 14 to 17 of data_tracks.json.</summary>
        public const int FirstTheme = 14, StageCount = 4;

        /// <summary>
        /// Degrees the TutorialDetector sits ahead of the line: the three countdown steps (a little
        /// over 0.5 s each) end, and the prompt shows, just before the line reaches the note (a
        /// spin of 4 s).
        /// </summary>
        private const float DetectorLead = 150f;

        public static void Build()
        {
            var koreographer = SonarScene.BuildKoreographer(FirstTheme);
            MainCamera();
            Node("EventSystem").AddComponent<EventSystem>();

            var referencer = Node("Referencer");
            var objectReference = referencer.AddComponent<ObjectReference>();
            var themeReferencer = referencer.AddComponent<ThemeReferencer>();
            SonarScene.BuildThemes(themeReferencer, koreographer, StageCount);
            // The stages play the tutorial charts, not the themes' own.
            for (var i = 1; i < StageCount; i++)
            {
                var chart = SonarScene.LoadChart(FirstTheme + i);
                themeReferencer.KoreographyThemes[i] = chart;
                themeReferencer.AudioCom[i].clip = chart.SourceClip;
                themeReferencer.Playlists[i].Songs[0] = chart.SourceClip;
            }

            var radar = SonarScene.BuildRadar(objectReference, themeReferencer);

            var canvas = Node("Canvas");
            canvas.AddComponent<Canvas>();
            radar.ThemeManager.Countdown = Label("Countdown", canvas.transform);
            objectReference.HudView = UiNode("HudView", canvas.transform);
            objectReference.ShieldTag = Label("ShieldTag", objectReference.HudView.transform);
            objectReference.ShieldText = objectReference.ShieldTag.transform;
            objectReference.DangerAlertImage = Ui<Animator>("DangerAlert", objectReference.HudView.transform);

            SonarScene.BuildPause(objectReference, canvas.transform);
            // The pause menu checks whether its ambiance already plays.
            SoundGroup("Pause_Ambiance", 30f);

            var loadScene = Node("LoadScene").AddComponent<LoadScene>();
            SonarScene.BuildTouchRegion(canvas.transform);

            var compass = radar.CompassMovement.gameObject;
            var detector = Node("TutorialDetector", compass.transform);
            detector.transform.localRotation = Quaternion.Euler(0, 0, -DetectorLead);
            var detectorLine = detector.AddComponent<BoxCollider2D>();
            detectorLine.isTrigger = true;
            detectorLine.size = new Vector2(0.05f, SonarScene.RadarSize / 2);
            detectorLine.offset = new Vector2(0, SonarScene.RadarSize / 4);
            detector.AddComponent<TutorialDetector>();

            var tutorialManager = BuildManager(radar, loadScene, canvas.transform);
            radar.TrackProbability.TutorialManager = tutorialManager;
            BuildReference(tutorialManager, canvas.transform);
        }

        /// <summary>
        /// The TutorialManager: the countdown sprites per stage colour, the radar, cone, line and
        /// attack sprites it recolours, the shield rings it fades, the arrow that points at the next
        /// note and the Localize texts whose fonts it updates.
        /// </summary>
        private static TutorialManager BuildManager(SonarScene.Radar radar, LoadScene loadScene, Transform canvas)
        {
            var manager = Node("TutorialManager").AddComponent<TutorialManager>();
            manager.LoadScene = loadScene;
            foreach (var colour in new[] { "Blue", "Green", "Pink", "Yellow" })
            {
                for (var n = 1; n <= 3; n++)
                {
                    typeof(TutorialManager).GetField(colour + "_" + n)
                        .SetValue(manager, Placeholder<Sprite>("Countdown_" + colour + "_" + n));
                }
            }

            manager.ConeAnimator = radar.CompassMovement.ConeAnimator;
            manager.CompassSprite = radar.CompassMovement.ConeSprite;
            manager.MetronomeSprite = radar.CompassMovement.MetronomeLineSprite;
            manager.AttackSprite = Node("AttackLine", radar.CompassMovement.transform).AddComponent<tk2dSprite>();
            var radarSprite = Node("RadarSprite", radar.RadarBase.transform);
            manager.RadarSprite = radarSprite.AddComponent<tk2dSprite>();
            manager.RadarElementsCollection = radarSprite.AddComponent<tk2dSpriteCollectionData>();

            var shieldRadar = radar.CompassMovement.ShieldRadar;
            manager.ShieldOuter = shieldRadar.OuterCircle;
            manager.ShieldMid = shieldRadar.MiddleCircle;
            manager.ShieldIn = shieldRadar.InterCircle;

            manager.ArrowGo = Node("Arrow");
            manager.ArrowSpriteRenderer = manager.ArrowGo.AddComponent<SpriteRenderer>();
            manager.ArrowAnimator = manager.ArrowGo.AddComponent<Animator>();
            manager.ArrowBlue = Placeholder<Sprite>("ArrowBlue");
            manager.ArrowGreen = Placeholder<Sprite>("ArrowGreen");
            manager.ArrowPink = Placeholder<Sprite>("ArrowPink");
            manager.ArrowYellow = Placeholder<Sprite>("ArrowYellow");

            manager.ControlBackground = Hidden(Ui<Image>("ControlBackground", canvas));
            return manager;
        }

        /// <summary>
        /// The TutorialReference: mission titles, the countdown image, the prompt texts (normal,
        /// help and special, hidden until shown), the key icons, the stage circles and the box,
        /// the movement arrow and the repeat text, with their sprites.
        /// </summary>
        private static void BuildReference(TutorialManager manager, Transform canvas)
        {
            var reference = Node("TutorialReference").AddComponent<TutorialReference>();

            reference.MisionTitle3 = Localized("MisionTitle3", canvas, "mission").gameObject;
            reference.MisionTitle5 = Localized("MisionTitle5", canvas, "mission").gameObject;
            reference.CountdownGo = UiNode("Countdown", canvas);
            reference.Countdown = reference.CountdownGo.AddComponent<Image>();

            var prompts = UiNode("Instructions", canvas).transform;
            reference.InstructionText = Hidden(Localized("InstructionText", prompts, "synchScndTitleMobile"));
            manager.InstructionDefault = reference.InstructionText.GetComponent<Localize>();
            reference.PlusSign = Hidden(Label("PlusSign", prompts, "+"));
            reference.SingleControlText = Hidden(Ui<Image>("SingleControl", prompts));
            reference.SingleControlText.gameObject.AddComponent<LoadDeviceIcon>().Glyph = reference.SingleControlText;
            // The key icon's glyphs (action 11, the held key, takes the second mouse glyph).
            var glyphs = Node("ControlsMapperReference").AddComponent<ControlsMapperReference>();
            glyphs.KeyboardGlyphs = new List<Sprite>();
            glyphs.MouseGlyphs = new List<Sprite> { Placeholder<Sprite>("MouseLeft"), Placeholder<Sprite>("MouseHold") };
            reference.DoubleControlText1 = Hidden(Ui<Image>("DoubleControl1", prompts));
            reference.DoubleControlText2 = Hidden(Ui<Image>("DoubleControl2", prompts));
            reference.InstructionTextSpecial = Hidden(Localized("InstructionTextSpecial", prompts, "hold"));
            manager.InstructionSpecial = reference.InstructionTextSpecial.GetComponent<Localize>();
            reference.InstructionTextSpecial1 = Hidden(Label("InstructionTextSpecial1", prompts));
            reference.InstructionTextSpecial2 = Hidden(Localized("InstructionTextSpecial2", prompts, "synchScndTitleMobile"));
            manager.InstructionSpecial2 = reference.InstructionTextSpecial2.GetComponent<Localize>();

            var help = UiNode("HelpBox", canvas).transform;
            reference.BoxBackground = Hidden(Ui<Image>("BoxBackground", help));
            reference.InstructionTextHelp = Hidden(Localized("InstructionTextHelp", help, "synchScndTitleMobile"));
            manager.InstructionHelp = reference.InstructionTextHelp.GetComponent<Localize>();
            reference.PlusSignHelp = Hidden(Label("PlusSignHelp", help, "+"));
            reference.SingleControlTextHelp = Hidden(Ui<Image>("SingleControlHelp", help));
            reference.DoubleControlText1Help = Hidden(Ui<Image>("DoubleControl1Help", help));
            reference.DoubleControlText2Help = Hidden(Ui<Image>("DoubleControl2Help", help));
            reference.Beat1 = Hidden(Ui<Image>("Beat1", help));
            reference.Beat2 = Hidden(Ui<Image>("Beat2", help));
            reference.Beat3 = Hidden(Ui<Image>("Beat3", help));
            reference.Beat4 = Hidden(Ui<Image>("Beat4", help));
            reference.Beat5 = Hidden(Ui<Image>("Beat5", help));

            foreach (var name in new[] { "BeatA", "BeatB", "BeatD", "BeatY" })
            {
                typeof(TutorialReference).GetField(name).SetValue(reference, Placeholder<Sprite>("Tutorial" + name));
                typeof(TutorialReference).GetField(name + "Cross")
                    .SetValue(reference, Placeholder<Sprite>("Tutorial" + name + "Cross"));
            }

            foreach (var colour in new[] { "Blue", "Green", "Pink", "Yellow" })
            {
                typeof(TutorialReference).GetField("Box" + colour).SetValue(reference, Placeholder<Sprite>("Box" + colour));
                typeof(TutorialReference).GetField("MovArrow" + colour)
                    .SetValue(reference, Placeholder<Sprite>("MovArrow" + colour));
            }

            reference.MovementArrowGo = Node("MovementArrow");
            reference.MovementArrow = reference.MovementArrowGo.AddComponent<SpriteRenderer>();
            reference.MovementArrowAnimator = reference.MovementArrowGo.AddComponent<Animator>();

            reference.GameOverText = Hidden(Localized("GameOverText", canvas, "gameover"));
        }
    }
}
