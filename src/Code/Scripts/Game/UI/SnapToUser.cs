/*
 * Sends the leaderboard on the page shown by ScrollSnapRect to the player's own entry, and tints
 * or dims this button. Page 0 maps to ServerRankingPlus and pages 1 to 12 map to ServerRanking1 to
 * ServerRanking12. Any other page number does nothing.
 */
using DG.Tweening;
using Game.Leaderboards;
using Game.UI;
using UnityEngine.UI;
using core.configs;

namespace Code.Scripts.Game.UI
{
    using UnityEngine;

    public class SnapToUser : MonoBehaviour
    {
        public ScrollSnapRect ScrollSnapRect;
        public ServerLeaderboard ServerRankingPlus;
        public ServerLeaderboard ServerRanking1;
        public ServerLeaderboard ServerRanking2;
        public ServerLeaderboard ServerRanking3;
        public ServerLeaderboard ServerRanking4;
        public ServerLeaderboard ServerRanking5;
        public ServerLeaderboard ServerRanking6;
        public ServerLeaderboard ServerRanking7;
        public ServerLeaderboard ServerRanking8;
        public ServerLeaderboard ServerRanking9;
        public ServerLeaderboard ServerRanking10;
        public ServerLeaderboard ServerRanking11;
        public ServerLeaderboard ServerRanking12;
        private bool _settedColor;

        public void SnapTo()
        {
            // For example, page 3 calls ServerRanking3.GoToEntry.
            switch (ScrollSnapRect.CurrentPage)
            {
                case 0:
                    ServerRankingPlus.GoToEntry();
                    break;
                case 1:
                    ServerRanking1.GoToEntry();
                    break;
                case 2:
                    ServerRanking2.GoToEntry();
                    break;
                case 3:
                    ServerRanking3.GoToEntry();
                    break;
                case 4:
                    ServerRanking4.GoToEntry();
                    break;
                case 5:
                    ServerRanking5.GoToEntry();
                    break;
                case 6:
                    ServerRanking6.GoToEntry();
                    break;
                case 7:
                    ServerRanking7.GoToEntry();
                    break;
                case 8:
                    ServerRanking8.GoToEntry();
                    break;
                case 9:
                    ServerRanking9.GoToEntry();
                    break;
                case 10:
                    ServerRanking10.GoToEntry();
                    break;
                case 11:
                    ServerRanking11.GoToEntry();
                    break;
                case 12:
                    ServerRanking12.GoToEntry();
                    break;
            }
        }

        /// <summary>
        /// Only the first call tints the image, over 0.2 s. Every later call returns at once,
        /// because nothing here resets _settedColor.
        /// </summary>
        public void SetButtonColor(int usersColor)
        {
            if(_settedColor)
            {
                return;
            }

            _settedColor = true;
            GetComponent<Image>().DOColor(Colors.GetPlayersColor(usersColor), 0.2f);
        }
        
        /// <summary>
        /// Passing true fades the image to 0.3 alpha, and false restores full alpha. The same flag
        /// goes to SetButtonActiveState.
        /// </summary>
        public void SetButtonState(bool inactive)
        {
            GetComponent<UIOptionSelectorBase>().SetButtonActiveState(inactive);
            GetComponent<Image>().DOFade(inactive ? 0.3f : 1f, 0.2f);
        }
    }
}
