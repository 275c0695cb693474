using Code.Scripts.Game.UI;
using Game.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The finished game screen's share (job J24): a ShareManager on each share button
    /// ("FirstShareButton", "ShareFinishedGameButton") posts the capture and the score to Twitter,
    /// linking the account by PIN first. The PIN popup "PinPopup" carries ShareGameFinished, whose
    /// "PinAcceptBtn" and "PinBackBtn" go to the manager of the share button shown; the managers
    /// report on "PopupNotification".
    /// </summary>
    internal static partial class SonarScene
    {
        private static void BuildShare(Transform canvas)
        {
            var menu = canvas.Find("FinishedGameMenu");
            var popupManager = NotificationPopup(canvas);

            // The PIN popup's selectors take their selection through a MenuSelectionsManager.
            Node("MenuSelectionsManager").AddComponent<Menus.MenuSelectionsManager>();
            var pinPopup = UiNode("PinPopup", canvas, false);
            var shareGameFinished = pinPopup.AddComponent<ShareGameFinished>();
            var first = ShareButton(menu.Find("PackBtnsFirst/FirstShareButton"), popupManager);
            var later = ShareButton(menu.Find("PackBtnsLater/ShareFinishedGameButton"), popupManager);
            // The packs, not the buttons, are what FinishedGameShower shows or hides.
            shareGameFinished.ShareBtnFirst = menu.Find("PackBtnsFirst").gameObject;
            shareGameFinished.ShareManagerFirst = first;
            shareGameFinished.ShareBtnScnd = menu.Find("PackBtnsLater").gameObject;
            shareGameFinished.ShareManagerScnd = later;

            var animator = pinPopup.AddComponent<Animator>();
            Localized("PinTitle", pinPopup.transform, "twitterPinTitle");
            var pinInput = SelectableButton("PinInputField", pinPopup.transform, () => { });
            var inputField = pinInput.gameObject.AddComponent<TMP_InputField>();
            inputField.textComponent = Label("PinInputTxt", pinInput.transform);
            var inputSelector = Selector<UIOptionSelectorBase>(pinInput);
            var errorMsg = Localized("ErrorMsgPin", pinPopup.transform, "wrongPinNumber");
            errorMsg.alpha = 0f;
            var acceptBtn = SelectableButton("PinAcceptBtn", pinPopup.transform, shareGameFinished.SelectShareManager);
            var acceptSelector = Selector<UIOptionSelectorBase>(acceptBtn);
            var acceptEnabled = Localized("AcceptTextEnabled", acceptBtn.transform, "accept").gameObject;
            var acceptDisabled = Localized("AcceptTextDisabled", acceptBtn.transform, "accept").gameObject;
            var backBtn = SelectableButton("PinBackBtn", pinPopup.transform, shareGameFinished.SelectShareManagerBack);
            Localized("PinBackText", backBtn.transform, "back");
            var backSelector = Selector<UIOptionSelectorBase>(backBtn);

            foreach (var shareManager in new[] { first, later })
            {
                shareManager.PinPopup = pinPopup;
                shareManager.PinPopupAnimator = animator;
                shareManager.PinInputField = inputField;
                shareManager.PinInputFieldSelector = inputSelector;
                shareManager.ErrorMsg = errorMsg;
                shareManager.AcceptBtnTwtr = acceptBtn;
                shareManager.AcceptBtnSelector = acceptSelector;
                shareManager.AcceptTextEnabledTwitter = acceptEnabled;
                shareManager.AcceptTextDisabledTwitter = acceptDisabled;
                shareManager.BackBtnSelector = backSelector;
                // A new PIN clears the wrong-PIN message and allows another try.
                inputField.onValueChanged.AddListener(_ => shareManager.ResetInputMsg());
            }
        }

        //A share button of the finished game screen: its click starts the share
        private static ShareManager ShareButton(Transform image, PopupManager popupManager)
        {
            var button = image.gameObject.AddComponent<Button>();
            var soundEffect = button.gameObject.AddComponent<Audio_SFX.SoundEffect>();
            soundEffect.EffectToLaunchOnHover = "";
            soundEffect.EffectToLaunchOnClick = "Option_Click";
            Selector<UIOptionSelectorBase>(button);
            var shareManager = image.gameObject.AddComponent<ShareManager>();
            button.onClick.AddListener(shareManager.ShareOnSocialMedia);
            shareManager.PopupNotificationManager = popupManager;
            shareManager.DeveloperKey = TwitterKey;
            shareManager.DeveloperSecret = TwitterSecret;
            return shareManager;
        }
    }
}
