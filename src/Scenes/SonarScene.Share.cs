using Code.Scripts.Game.UI;
using Game.UI;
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

            TwitterPinPopup(pinPopup, shareGameFinished.SelectShareManager, shareGameFinished.SelectShareManagerBack, first, later);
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
