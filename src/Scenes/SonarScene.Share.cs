using Code.Scripts.Game.UI;
using Code.Scripts.Menus.Buttons;
using Game.UI;
using Menus;
using UnityEngine;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The finished game screen's share: a ShareManager on each share button
    /// ("FirstShareButton", "ShareFinishedGameButton") posts the capture and the score to Twitter,
    /// linking the account by PIN first. The PIN popup "PinPopup" carries ShareGameFinished, whose
    /// "PinAcceptBtn" and "PinBackBtn" go to the manager of the share button shown; the managers
    /// report on "PopupNotification". The game over and finished song screens' share buttons open
    /// the native share sheet (ShareDialog) with the screen's score; their ranking buttons go to
    /// the ranking (EnterRanking).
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

            EndScreenButtons(canvas.Find("GameOverScreen"), "ShareButton", "RankingButton", "ScoreValueGameOver",
                popupManager);
            EndScreenButtons(canvas.Find("FinishedSongMenu"), "ShareFinishedSongButton", "RankingFinishedSongButton",
                "ScoreValueFinishedSong", popupManager);
        }

        //The share and ranking buttons of an end screen: the native share sheet with the screen's
        //score, and the ranking (EnterRanking sits beside the LogoutUser it looks for)
        private static void EndScreenButtons(Transform screen, string share, string ranking, string score,
            PopupManager popupManager)
        {
            var shareButton = screen.Find(share).gameObject;
            shareButton.AddComponent<Button>();
            var shareDialog = shareButton.AddComponent<ShareDialog>();
            shareDialog.ShareMessage = "My run on the radar: ";
            shareDialog.ScoreValue = screen.Find(score).gameObject;

            var rankingButton = screen.Find(ranking).gameObject;
            rankingButton.AddComponent<LogoutUser>();
            var enterRanking = rankingButton.AddComponent<EnterRanking>();
            enterRanking.PopupNotificationManager = popupManager;
            rankingButton.AddComponent<Button>().onClick.AddListener(enterRanking.GoToRanking);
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
