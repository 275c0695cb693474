/*
 * Provides two public calls: one returns the danger alert animator to its idle state, the other
 * makes the linked shield radar hide its shield.
 */
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class DangerAlertBehavior : MonoBehaviour
    {
        public Animator DangerAnimator;
        public ShieldRadar ShieldRadar;

        public void HideDangerAlert()
        {
            DangerAnimator.Play("dangeralert_idle");
        }

        public void HideShield()
        {
            ShieldRadar.DisappearShield();
        }
    }
}
