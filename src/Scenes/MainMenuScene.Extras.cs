using Menus;
using UnityEngine;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The main menu's way into the credits: "CreditsBtn" in the options window, which the
    /// canvas's LoadScene takes to "CreditsScene".
    /// </summary>
    internal static partial class MainMenuScene
    {
        private static void BuildExtras(Transform canvas)
        {
            var loadScene = canvas.GetComponent<LoadScene>();
            var window = _shower.OptionsManagerAlt.Options.transform;
            var creditsBtn = SelectableButton("CreditsBtn", window, () => loadScene.LoadNewScene("CreditsScene"));
            Localized("CreditsText", creditsBtn.transform, "credits");
        }
    }
}
