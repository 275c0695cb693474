/*
 * Registers a click handler on the UIButton of the same object in Awake. A click hides the tweaks
 * menu and the game-over screen and shows the online leaderboard screen.
 */
using UnityEngine;

namespace Menus
{
    public class OnlineLeaderboardShower : MonoBehaviour
    {
        public GameObject OnlineLeaderboardScreen;
        public GameObject GameOverScreen;
        public GameObject TweaksMenu;
        public GameObject DatabaseManager;

        private UIButton _button;

        private void Awake()
        {
            _button = GetComponent<UIButton>();
            EventDelegate.Set(_button.onClick, ShowLeaderboard);
        }

        private void ShowLeaderboard()
        {
            TweaksMenu.SetActive(false);
            OnlineLeaderboardScreen.SetActive(true);
            GameOverScreen.SetActive(false);
            FetchEntries();
        }

        private void FetchEntries()
        {
        }
    }
}
