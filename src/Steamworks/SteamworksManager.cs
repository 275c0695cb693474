/*
 * Keeps Steam API setup and teardown in one persistent singleton. Awake destroys duplicate
 * instances and, only when steamworkVersion is set, runs version checks, a relaunch-through-Steam
 * check and Initialize. Once initialized, Update pumps Steam callbacks every frame, and OnDestroy
 * on the owning instance shuts the API down. The achievement and stat-reset methods do nothing
 * until initialization has succeeded.
 */
using System;
using System.Text;
using UnityEngine;

namespace Steamworks
{
	public class SteamworksManager : MonoBehaviour
	{
		private const uint SteamAppId = 0u;

		public static SteamworksManager Instance
		{
			get
			{
				// A component created here starts with steamworkVersion false, so its Awake (run
				// during AddComponent) registers the singleton but does not start Steam.
				if (SteamworksManager.instance_ == null)
				{
					GameObject gameObject = new GameObject("SteamManager");
					SteamworksManager.instance_ = gameObject.AddComponent<SteamworksManager>();
					UnityEngine.Object.DontDestroyOnLoad(gameObject);
				}
				return SteamworksManager.instance_;
			}
		}

		public bool Initialized
		{
			get
			{
				return this.bInitialized_;
			}
		}

		private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
		{
			Debug.LogWarning(pchDebugText);
		}

		private void Awake()
		{

            // The first instance wins, and later copies destroy themselves before touching Steam.
            if ((SteamworksManager.instance_ != null) && (SteamworksManager.instance_ != this))
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			SteamworksManager.instance_ = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
            if (this.steamworkVersion)
            {
                // The static flag outlives destroyed instances, so a new instance that tries setup
                // after an earlier success throws.
                if (SteamworksManager.bEverInitialized_)
                {
                    throw new Exception("Tried to Initialize the SteamAPI twice in one session!");
                }
                // These checks only log, and setup continues either way.
                if (!Packsize.Test())
                {
                    Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
                }
                if (!DllCheck.Test())
                {
                    Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
                }
                try
                {
                    // True means Steam will relaunch the game itself, so this process quits.
                    if (SteamAPI.RestartAppIfNecessary((AppId_t)SteamAppId))
                    {
                        UnityEngine.Application.Quit();
                        return;
                    }
                }
                catch (DllNotFoundException ex)
                {
                    // A missing native library ends the app before Initialize runs.
                    Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + ex, this);
                    UnityEngine.Application.Quit();
                    return;
                }
                Initialize();
            }
            else{
                bInitialized_ = false;
            }

        }

        private void OnEnable()
		{
			// The field keeps the delegate referenced while Steam holds it, and registration
			// happens once per instance.
			if (this.SteamAPIWarningMessageHook_ == null)
			{
				this.SteamAPIWarningMessageHook_ = new SteamAPIWarningMessageHook_t(SteamworksManager.SteamAPIDebugTextHook);
				SteamClient.SetWarningMessageHook(this.SteamAPIWarningMessageHook_);
			}
		}

		private void OnDestroy()
		{
			// Destroyed duplicates return here, so only the owning instance clears the static
			// reference and shuts the API down.
			if (SteamworksManager.instance_ != this)
			{
				return;
			}
			SteamworksManager.instance_ = null;
			if (!this.bInitialized_)
			{
				return;
			}
			SteamAPI.Shutdown();
		}

		private void Update()
		{
			if (!this.bInitialized_)
			{
				return;
			}
			// Pending Steam results, such as async calls, are delivered only through this
			// per-frame pump.
			SteamAPI.RunCallbacks();
        }

		public bool Initialize()
		{
			// Repeated calls return true without calling SteamAPI.Init again.
			if (this.bInitialized_)
			{
				return true;
			}
			this.bInitialized_ = SteamAPI.Init();
			if (!this.bInitialized_)
			{
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
                // Clearing the flag makes later Awake calls skip Steam setup.
                this.steamworkVersion = false;
			}
			else
			{
				SteamworksManager.bEverInitialized_ = true;
			}
			return this.bInitialized_;
		}

        public void SetAchievement(string aName)
        {
            if (bInitialized_)
            {
                // A failed request only warns, and the achievement is still set.
                if (!SteamUserStats.RequestCurrentStats())
                {
                    Debug.LogWarning("Couldn't fetch current user stats");
                }
                SteamUserStats.SetAchievement(aName);
                // StoreStats sends the change to Steam, and a message is logged only when it
                // returns true.
                if (SteamUserStats.StoreStats())
                {
                    Debug.LogWarning("Achivement: " + aName + " successful");
                }
            }
        }

        public void ResetStats()
        {
            if (bInitialized_)
            {
                if (!SteamUserStats.RequestCurrentStats())
                {
                    Debug.LogWarning("Couldn't fetch current user stats");
                }
                // The true argument resets achievements as well as stats.
                SteamUserStats.ResetAllStats(true);
                if (SteamUserStats.StoreStats())
                {
                    Debug.LogWarning("Steam stats reset");
                }
            }
        }

		private static SteamworksManager instance_;
		private static bool bEverInitialized_;
		/// <summary>
		/// Inspector toggle: when false, Awake leaves Steam uninitialized.
		/// </summary>
		public bool steamworkVersion;
		private bool bInitialized_;
		private SteamAPIWarningMessageHook_t SteamAPIWarningMessageHook_;

        ControllerDigitalActionHandle_t[] digital_handlers;
        ControllerAnalogActionHandle_t analog_handler;
        ControllerActionSetHandle_t setHandler;
    }
}
