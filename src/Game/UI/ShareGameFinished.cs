/*
 * Routes share and cancel actions to the ShareManager whose button is active. Each button is
 * checked separately, so both managers act when both are active and neither acts when none is.
 */
using Code.Scripts.Game.UI;
using core.configs;
using UnityEngine;

namespace Game.UI
{
    public class ShareGameFinished : MonoBehaviour
    {
        public GameObject ShareBtnFirst;

        public GameObject ShareBtnScnd;

        public ShareManager ShareManagerFirst;

        public ShareManager ShareManagerScnd;

        public void SelectShareManager()
        {
            if(ShareBtnFirst.activeSelf)
            {
                ShareManagerFirst.ShareContent();
            }
            if(ShareBtnScnd.activeSelf)
            {
                ShareManagerScnd.ShareContent();
            }
        }

        public void SelectShareManagerBack()
        {
            if(ShareBtnFirst.activeSelf)
            {
                ShareManagerFirst.InterruptShare();
            }
            if(ShareBtnScnd.activeSelf)
            {
                ShareManagerScnd.InterruptShare();
            }
        }
    }
}
