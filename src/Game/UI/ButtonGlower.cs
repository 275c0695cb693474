/*
 * Swaps the sprite of BtnHolder to GlowSprite or back to NoGlowSprite. Neither method keeps any
 * state, so calling either one twice gives the same result.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI
{
    public class ButtonGlower : MonoBehaviour
    {
        public Image BtnHolder;
        public Sprite GlowSprite;
        public Sprite NoGlowSprite;

        public void SetHoverGlow()
        {
            BtnHolder.sprite = GlowSprite;
        }

        public void UnsetHoverGlow()
        {
            BtnHolder.sprite = NoGlowSprite;
        }
    }
}
