/*
 * Sets all four navigation neighbours of a selector in one call; any direction not passed becomes
 * null, clearing a link it had before.
 */
using Game.UI;

namespace core.utilities
{
    public class UIHelper
    {
        public static void ButtonEnableSelection(UIOptionSelectorBase currentButton, UIOptionSelectorBase buttonUp = null, UIOptionSelectorBase buttonDown = null, UIOptionSelectorBase buttonLeft = null, UIOptionSelectorBase buttonRight = null)
        {
            currentButton.SelectUp = buttonUp;
            currentButton.SelectDown = buttonDown;
            currentButton.SelectLeft = buttonLeft;
            currentButton.SelectRight = buttonRight;
        }
    }
}
