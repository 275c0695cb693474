using Menus;
using UnityEngine;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The main menu's ways into the credits and the tutorial: "CreditsBtn" and "TutorialBtn" in
    /// the options window, which the canvas's LoadScene takes to "CreditsScene" and to "Tutorial"
    /// (TutorialFromMenu = 1, so its end comes back here).
    /// </summary>
    internal static partial class MainMenuScene
    {
        private static void BuildExtras(Transform canvas)
        {
            BuildSceneButton(canvas, "CreditsBtn", "CreditsText", "credits", "CreditsScene");
            BuildSceneButton(canvas, "TutorialBtn", "TutorialText", "tutorial", "Tutorial");
        }

        //A button of the options window, with its text by the language key, that the canvas's
        //LoadScene takes to the scene
        private static void BuildSceneButton(Transform canvas, string name, string textName, string key, string scene)
        {
            var loadScene = canvas.GetComponent<LoadScene>();
            var window = _shower.OptionsManagerAlt.Options.transform;
            var button = SelectableButton(name, window, () => loadScene.LoadNewScene(scene));
            Localized(textName, button.transform, key);
        }
    }
}
