// Stand-in for Steamworks.NET (SteamAPI, SteamClient, SteamUserStats and the handle types): no Steam client
// runs on this machine, so the API never initializes and every call that needs Steam answers false.
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public struct AppId_t
    {
        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t();
        }
    }

    public struct ControllerActionSetHandle_t
    {
    }

    public struct ControllerAnalogActionHandle_t
    {
    }

    public struct ControllerDigitalActionHandle_t
    {
    }

    public static class SteamAPI
    {
        // Set only by a successful Init, which needs a running Steam client.
        internal static bool IsInitialized { get; private set; }

        // The launch check: a game not started by the Steam client asks to be relaunched through it.
        // No Steam client starts anything here, so the check stays in force whatever the app id.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return true;
        }

        // Init connects to the running Steam client; there is none, so it fails.
        public static bool Init()
        {
            IsInitialized = false;
            return IsInitialized;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public static class SteamClient
    {
        // With no client, Steam sends no warnings, so the hook is never called.
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return SteamAPI.IsInitialized;
        }

        public static bool SetAchievement(string pchName)
        {
            return SteamAPI.IsInitialized;
        }

        public static bool StoreStats()
        {
            return SteamAPI.IsInitialized;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return SteamAPI.IsInitialized;
        }
    }

    // Steamworks.NET's checks that the struct packing and the native library match this build.
    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
