using Code.Scripts.Game.UI;
using Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Twitter link of the options window (job J24): ShareManager sits on "TwitterBtn", which
    /// links the account by PIN or unlinks it. The PIN popup "PinPopup" (under the inactive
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
            BuildPinPopup(pinCanvas.transform, shareManager);
        }

        //The PIN box: the typed PIN is sent by Accept, Back closes the box
        private static void BuildPinPopup(Transform parent, ShareManager shareManager)
        {
            var popup = UiNode("PinPopup", parent, false);
            shareManager.PinPopup = popup;
            shareManager.PinPopupAnimator = popup.AddComponent<Animator>();
            Localized("PinTitle", popup.transform, "twitterPinTitle");

            var pinInput = SelectableButton("PinInputField", popup.transform, () => { });
            shareManager.PinInputField = pinInput.gameObject.AddComponent<TMP_InputField>();
            shareManager.PinInputField.textComponent = Label("PinInputTxt", pinInput.transform);
            // A new PIN clears the wrong-PIN message and allows another try.
            shareManager.PinInputField.onValueChanged.AddListener(_ => shareManager.ResetInputMsg());
            shareManager.PinInputFieldSelector = Selector<UIOptionSelectorBase>(pinInput);
            shareManager.ErrorMsg = Hidden(Localized("ErrorMsgPin", popup.transform, "wrongPinNumber"));

            var acceptBtn = SelectableButton("PinAcceptBtn", popup.transform, shareManager.ShareContent);
            shareManager.AcceptBtnTwtr = acceptBtn;
            shareManager.AcceptBtnSelector = Selector<UIOptionSelectorBase>(acceptBtn);
            shareManager.AcceptTextEnabledTwitter = Localized("AcceptTextEnabled", acceptBtn.transform, "accept").gameObject;
            shareManager.AcceptTextDisabledTwitter = Localized("AcceptTextDisabled", acceptBtn.transform, "accept").gameObject;

            var backBtn = SelectableButton("PinBackBtn", popup.transform, shareManager.InterruptShare);
            Localized("PinBackText", backBtn.transform, "back");
            shareManager.BackBtnSelector = Selector<UIOptionSelectorBase>(backBtn);
        }
    }
}
