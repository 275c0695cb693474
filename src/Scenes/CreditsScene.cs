using System.Collections.Generic;
using Game;
using Menus;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Credits scene: "Canvas" carries CreditsShower and the LoadScene it leaves with; under it
    /// the intro ("FirstPresentation"), the "CreditsTitle", the sections shown one after the other
    /// (texts from the language file's creditsAllTitles), the "Circle" that drops behind each
    /// section and the full-screen "BlackOpacity" on top.
    /// </summary>
    internal static class CreditsScene
    {
        /// <summary>
        /// The sections in the order they show, each with the creditsAllTitles keys of its titles.
        /// Eight sections (each shown for 3.9 s after the 12 s of intro and title) end the credits
        /// before the 45 s idle demo would take over.
        /// </summary>
        private static readonly string[][] Sections =
        {
            new[] { "director" },
            new[] { "gamedesign" },
            new[] { "art", "technicalart" },
            new[] { "programming", "main_programming", "additional_programming" },
            new[] { "music", "audio" },
            new[] { "qa", "localization" },
            new[] { "pr", "port" },
            new[] { "thanks1", "thanks2", "using" },
        };

        public static void Build()
        {
            MainCamera();

            // The theme plays through the credits and fades out during the last section.
            SoundGroup("Credits_Theme", 60f);

            var canvas = Node("Canvas").transform;
            var shower = canvas.gameObject.AddComponent<CreditsShower>();
            canvas.gameObject.AddComponent<LoadScene>();

            var circle = Ui<Image>("Circle", canvas, false).gameObject;
            shower.Circle = circle;
            shower.CircleAnimation = circle.AddComponent<Animator>();

            shower.FirstPresentation = UiNode("FirstPresentation", canvas);
            Localized("CreditsName", shower.FirstPresentation.transform, "creditsName");
            Localized("Developed", shower.FirstPresentation.transform, "developed");
            Localized("Powered", shower.FirstPresentation.transform, "powered");

            shower.CreditsTitle = UiNode("CreditsTitle", canvas, false);
            Localized("CreditsTitleText", shower.CreditsTitle.transform, "creditsTitle");

            // The circle moves to each section, so each has its own place on the screen.
            shower.TitleSections = new List<GameObject>();
            for (var i = 0; i < Sections.Length; i++)
            {
                var section = UiNode("Section" + (i + 1), canvas, false);
                section.transform.localPosition = new Vector3(i % 2 == 0 ? -200 : 200, 150 - 100 * (i / 2), 0);
                foreach (var key in Sections[i])
                {
                    Localized(key, section.transform, key);
                }

                shower.TitleSections.Add(section);
            }

            // Starts black: the shower fades it out for each title and back in between them.
            shower.BlackOpacity = Ui<Image>("BlackOpacity", canvas);
            shower.BlackOpacity.color = Color.black;

            // PlayerSettingsController fills the option menus of the scene's Referencer; this
            // scene has none to fill.
            Node("Referencer").AddComponent<ObjectReference>();
        }
    }
}
