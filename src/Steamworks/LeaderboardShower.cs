/*
 * Hides the game-over screen, shows the leaderboard screen and activates the global tab's
 * TabManager.
 */
using Menus;
using UnityEngine;

namespace Steamworks
{
    public class LeaderboardShower : MonoBehaviour
    {
        public GameObject LeaderboardScreen, GameOverScreen, GlobalTab, FriendsTab;
      
        private UIButton _button;

        void Awake()
        {
        }

        private void ShowLeaderboard()
        {
            LeaderboardScreen.SetActive(true);
            GameOverScreen.SetActive(false);
            // Called only from ShowLeaderboard, after the screen is shown.
            FetchEntries();
        }

        private void FetchEntries()
        {
            GlobalTab.GetComponent<TabManager>().Activate();
        }
    }
}
