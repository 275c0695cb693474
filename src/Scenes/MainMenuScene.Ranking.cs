using Code.Scripts.Menus.Buttons;
using UnityEngine.UI;

namespace SceneSetups
{
    /// <summary>
    /// The menu's ranking entry: EnterRanking sits beside the menu's LogoutUser (a guest is
    /// logged out to sign up instead), shows no-connection on the menu's popup, and the
    /// RankingBtn calls its GoToRanking.
    /// </summary>
    internal static partial class MainMenuScene
    {
        private static void BuildRanking()
        {
            var enterRanking = _shower.MenuElements.AddComponent<EnterRanking>();
            enterRanking.PopupNotificationManager = _shower.PopupNotificationManager;

            var rankingBtn = _shower.MenuElements.transform.Find("RankingBtn").GetComponent<Button>();
            rankingBtn.onClick.RemoveAllListeners();
            rankingBtn.onClick.AddListener(enterRanking.GoToRanking);
        }
    }
}
