using Menus;
using UnityEngine;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The main menu's way into the tutorial: "TutorialBtn" in the options window, which the
    /// canvas's LoadScene takes to "Tutorial" (TutorialFromMenu = 1, so its end comes back here).
    /// </summary>
    internal static partial class MainMenuScene
    {
        private static void BuildTutorialButton(Transform canvas)
        {
            var loadScene = canvas.GetComponent<LoadScene>();
            var window = _shower.OptionsManagerAlt.Options.transform;
            var tutorialBtn = SelectableButton("TutorialBtn", window, () => loadScene.LoadNewScene("Tutorial"));
            Localized("TutorialText", tutorialBtn.transform, "tutorial");
        }
    }
}
