/*
 * Sets the DualShock 4 light bar through Rewired and remembers the last requested color in
 * CurrentLightColor.
 */
using static core.configs.Colors;
using UnityEngine;

namespace core.utilities
{
    static public class DualShockLightManager
    {
        public static Color CurrentLightColor = DS4Colors.Startup;

        static public void SetDS4Light(Color newColor)
        {
            var ds4 = GetDS4();

            // The color is recorded before the controller check, so it is kept even when no DS4 is
            // found.
            CurrentLightColor = newColor;
            
            if (ds4 == null)
            {
                return;
            }
            
            TurnOffDS4();
            ds4.SetLightColor(newColor);
        }

        static public void TurnOffDS4()
        {
            var ds4 = GetDS4();
            
            if (ds4 == null)
            {
                return;
            }
            
            // Only a lit bar is cleared and its flash stopped; a bar already clear is left alone.
            if (ds4.GetLightColor() != Color.clear)
            {
                ds4.SetLightColor(Color.clear);
                ds4.StopLightFlash();
            }
        }

        private static Rewired.ControllerExtensions.DualShock4Extension GetDS4()
        {
            return InputHandler.GetGamepadController()?.GetExtension<Rewired.ControllerExtensions.DualShock4Extension>();
        }
    }
}
