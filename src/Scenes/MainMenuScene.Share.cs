using Code.Scripts.Game.UI;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Twitter link of the options window: ShareManager sits on "TwitterBtn", which links the
    /// account by PIN or unlinks it. The PIN popup "PinPopup" (under the inactive
    /// "CanvasPinMainMenu") holds "PinInputField", "ErrorMsgPin", "PinAcceptBtn" and "PinBackBtn".
    /// </summary>
    internal static partial class MainMenuScene
    {
        private static void BuildShare(Transform canvas)
        {
            var options = _shower.OptionsManagerAlt;
            var twitterBtn = options.Options.transform.Find("TwitterBtn").GetComponent<Button>();
            var shareManager = twitterBtn.gameObject.AddComponent<ShareManager>();
            twitterBtn.onClick.RemoveAllListeners();
            twitterBtn.onClick.AddListener(shareManager.ShareOnSocialMedia);
            shareManager.TwitterOptionsButton = Selector<UIOptionSelectorBase>(twitterBtn);
            shareManager.TwitterBtnTxt = options.TwitterBtnTxt;
            shareManager.OptionsPanel = options;
            shareManager.PopupNotificationManager = _shower.PopupNotificationManager;
            shareManager.DeveloperKey = TwitterKey;
            shareManager.DeveloperSecret = TwitterSecret;
            options.ShareManager = shareManager;

            var pinCanvas = UiNode("CanvasPinMainMenu", canvas, false);
            shareManager.CanvasPinMainMenu = pinCanvas;
            var pinPopup = UiNode("PinPopup", pinCanvas.transform, false);
            TwitterPinPopup(pinPopup, shareManager.ShareContent, shareManager.InterruptShare, shareManager);
        }
    }
}
