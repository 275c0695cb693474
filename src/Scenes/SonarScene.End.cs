using AlmostEngine.Screenshot;
using Code.Scripts.Menus;
using Code.Scripts.Music;
using Game;
using Game.UI;
using Menus;
using Music;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The ends of a theme in the Sonar scene: "Recap" (ThemeRecapManager, four values that slide
    /// in on "unplayable"), the "FinishedSongMenu" (FinishedSongShower: title, lines, particles,
    /// scores, buttons) shown when an already unlocked theme ends, the "FinishedGameMenu"
    /// (FinishedGameShower: logo, scores, the first-time and the later button packs) shown after
    /// the final song, the "Submarine" that appears on it, the ScreenshotManager that captures it,
    /// the "VFXContainer" it hides and the "PlusInfo" badge of a Mode Plus run.
    /// </summary>
    internal static partial class SonarScene
    {
        /// <summary>
        /// Sprite name endings of FinishedSongShower's Line* and Part* fields, in theme order.
        /// </summary>
        private static readonly string[] ThemeArtNames =
        {
            "Adrift", "High", "Crow", "Bale", "Afternoon", "Cut", "Deep", "Cruising", "Feeling", "Davy", "Sea", "Eternal"
        };

        private static void BuildEnd(ObjectReference objectReference, Transform canvas, NextTheme nextTheme,
            ThemeRecapManager recap)
        {
            objectReference.VFXContainer = Node("VFXContainer");
            // The finished game screen hides the radar (RadarBase), and with it the lap detectors,
            // so that no note spawns once the game is over while the final song plays on.
            GameObject.Find("Detectors").transform.SetParent(objectReference.RadarBase.transform, true);
            objectReference.SubmarineObject = Node("Submarine", null, false);
            Node("ScreenshotManager").AddComponent<ScreenshotManager>().m_Config.m_FileName = "FinishedGame";

            BuildFinishedSong(objectReference, canvas, nextTheme, recap);
            BuildFinishedGame(objectReference, canvas);
            BuildPlusInfo(objectReference.HudView.transform);
        }

        //The four recap values, off screen until they slide in; each value's text is its child 0
        private static ThemeRecapManager BuildRecap(Transform canvas)
        {
            var recapObject = UiNode("Recap", canvas);
            var recap = recapObject.AddComponent<ThemeRecapManager>();
            recap.TotalEnemiesValue = RecapValue("TotalEnemies", recapObject.transform, "recapSpawned", -1220);
            recap.TotalDestroyedEnemiesValue = RecapValue("TotalDestroyed", recapObject.transform, "recapDestroyed", -1220);
            recap.TotalPerfectsValue = RecapValue("TotalPerfects", recapObject.transform, "recapPerfect", 1177);
            recap.MaxChainValue = RecapValue("MaxChain", recapObject.transform, "recapChain", 1177);
            return recap;
        }

        private static GameObject RecapValue(string name, Transform parent, string key, float x)
        {
            var value = UiNode(name + "Value", parent);
            value.transform.localPosition = new Vector3(x, 0, 0);
            Label(name + "Text", value.transform);
            Localized(name + "Label", value.transform, key);
            return value;
        }

        private static void BuildFinishedSong(ObjectReference objectReference, Transform canvas, NextTheme nextTheme,
            ThemeRecapManager recap)
        {
            var menu = UiNode("FinishedSongMenu", canvas, false);
            objectReference.FinishedSongMenu = menu;
            var shower = menu.AddComponent<FinishedSongShower>();
            shower.ThemeRecapManager = recap;
            shower.NextTheme = nextTheme;

            var themeName = Label("ThemeNameFinishedSong", menu.transform);
            themeName.alpha = 0f;
            objectReference.ThemeNameFinishedSong = themeName;
            shower.ThemeNameLabel = themeName.gameObject;
            shower.ThemeParticles = UiNode("ThemeParticles", menu.transform);
            shower.ThemeParticles.transform.localScale = Vector3.zero;
            shower.LabelParticles = Hidden(Ui<Image>("LabelParticles", shower.ThemeParticles.transform));
            shower.RightLine = Hidden(Ui<Image>("RightLine", menu.transform));
            shower.LeftLine = Hidden(Ui<Image>("LeftLine", menu.transform));
            for (var i = 0; i < ThemeArtNames.Length; i++)
            {
                typeof(FinishedSongShower).GetField("Line" + ThemeArtNames[i])
                    .SetValue(shower, Placeholder<Sprite>("FinishedLine" + (i + 1)));
                typeof(FinishedSongShower).GetField("Part" + ThemeArtNames[i])
                    .SetValue(shower, Placeholder<Sprite>("FinishedParticles" + (i + 1)));
            }

            shower.ScoreLabel = Label("ScoreValueFinishedSong", menu.transform);
            shower.HighscoreLabel = Label("HighscoreValueFinishedSong", menu.transform);
            objectReference.ScoreValueFinishedSong = shower.ScoreLabel.gameObject;
            objectReference.HighscoreValueFinishedSong = shower.HighscoreLabel.gameObject;

            shower.ExitBtn = EndButton("ExitFinishedSongButton", menu.transform, "exit", ToMenu);
            shower.RetryBtn = EndButton("RetryFinishedSongButton", menu.transform, "Retry", Retry, false);
            shower.ShareBtn = Hidden(Ui<Image>("ShareFinishedSongButton", menu.transform));
            shower.RankingBtn = Hidden(Ui<Image>("RankingFinishedSongButton", menu.transform));
        }

        private static void BuildFinishedGame(ObjectReference objectReference, Transform canvas)
        {
            var menu = UiNode("FinishedGameMenu", canvas, false);
            objectReference.FinishedGameMenu = menu;
            var shower = menu.AddComponent<FinishedGameShower>();
            shower.ObjectReference = objectReference;
            shower.SonarBeatLogo = Hidden(Ui<Image>("GameLogo", menu.transform)).gameObject;

            shower.ScoreLabel = Label("ScoreValueFinishedGame", menu.transform);
            shower.HighscoreLabel = Label("HighscoreValueFinishedGame", menu.transform);
            objectReference.ScoreValueFinishedGame = shower.ScoreLabel.gameObject;
            objectReference.HighscoreValueFinishedGame = shower.HighscoreLabel.gameObject;

            // The first finish offers the share and the way on to the credits; later ones the usual buttons.
            shower.PackBtnsFirst = UiNode("PackBtnsFirst", menu.transform, false);
            shower.FirstShareBtn = Hidden(Ui<Image>("FirstShareButton", shower.PackBtnsFirst.transform));
            shower.NextBtn = EndButton("NextButton", shower.PackBtnsFirst.transform, "next",
                () => Object.FindObjectOfType<LoadScene>().LoadNewScene("CreditsScene"));

            shower.PackBtnsLater = UiNode("PackBtnsLater", menu.transform, false);
            shower.ExitBtn = EndButton("ExitFinishedGameButton", shower.PackBtnsLater.transform, "exit", ToMenu);
            shower.RetryBtn = EndButton("RetryFinishedGameButton", shower.PackBtnsLater.transform, "Retry", Retry, false);
            shower.ShareBtn = Hidden(Ui<Image>("ShareFinishedGameButton", shower.PackBtnsLater.transform));
            shower.RankingBtn = Hidden(Ui<Image>("RankingFinishedGameButton", shower.PackBtnsLater.transform));
        }

        //The Plus badge and text of the HUD, faded in by PlusInfo in a Mode Plus run
        private static void BuildPlusInfo(Transform hud)
        {
            var plusInfo = Hidden(Ui<Image>("PlusInfo", hud));
            var info = plusInfo.gameObject.AddComponent<PlusInfo>();
            info.PlusImage = plusInfo;
            info.PlusText = Localized("PlusText", plusInfo.transform, "mode");
            info.PlusText.alpha = 0f;
        }

        private static void ToMenu()
        {
            Object.FindObjectOfType<LoadScene>().LoadNewScene("MainMenuScene");
        }

        private static void Retry()
        {
            Object.FindObjectOfType<LoadScene>().ReloadSonarScene();
        }

        //A button whose image fades in with the screen, with its label: the language file's text
        //of the key, or a fixed text where the file has none
        private static Image EndButton(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick,
            bool localized = true)
        {
            var image = Hidden(Ui<Image>(name, parent));
            image.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
            if (localized) Localized(name + "Text", image.transform, label);
            else Label(name + "Text", image.transform, label);
            return image;
        }
    }
}
