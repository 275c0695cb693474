/*
 * Global shield state shared through statics: CurrentShields is the capacity, _impacts counts
 * hits, and status is capacity minus impacts. With capacity 1, two hits give status -1, and
 * CheckShieldIntegrity turns false because 2 < 2 fails.
 */
using core;

namespace core.configs
{
    public static class Shields
    {
        public static int CurrentShields = 1;
        
        private static int _impacts = 0;

        public static void SetCurrentShields(int shields)
        {
            CurrentShields = shields;
        }
        
        public static void ResetShields()
        {
            CurrentShields = 1;
            _impacts = 0;
        }

        public static void HitShields()
        {
            _impacts ++;
        }

        /// <summary>
        /// Sets impacts rather than subtracting from them; the default of 0 restores full status.
        /// </summary>
        public static void RefillShield(int shieldLoad = 0)
        {
            _impacts = shieldLoad;
        }

        public static bool CheckShieldIntegrity()
        {
            return _impacts < (CurrentShields + 1);
        }
        
        public static bool IsShieldZero()
        {
            return GetShieldStatus() == 0;
        }

        public static int GetShieldStatus()
        {
            return (CurrentShields - _impacts);
        }
    }
}
