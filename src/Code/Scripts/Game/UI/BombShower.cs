/*
 * Plays bomb animations and sounds: a mid-size explosion each time the shield-hit event fires,
 * plus a final explosion and an idle reset that other code calls.
 */
using core.utilities;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class BombShower : MonoBehaviour
    {
        public Animator BombAnimator;

        private void Start()
        {
            // Subscribed here and removed in OnDestroy, so a destroyed shower stops receiving
            // shield hits.
            core.EventDispatcher.ShieldHitEvent += ShowMidBomb;
        }

        private void OnDestroy()
        {
            core.EventDispatcher.ShieldHitEvent -= ShowMidBomb;
        }

        private void ShowMidBomb()
        {
            AudioHelper.LaunchTheme("Shield_Lost");
            AudioHelper.LaunchTheme("Small_Bomb");
            BombAnimator.Play("bomb_explodemid");
        }

        public void ShowBomb()
        {
            AudioHelper.LaunchTheme("End_Bomb");
            BombAnimator.Play("bomb_explode");
        }

        public void HideBomb()
        {
            BombAnimator.Play("bomb_idle");
        }
    }
}
