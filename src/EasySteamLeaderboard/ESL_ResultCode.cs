/*
 * Leaderboard call results; Failed is the zero value, so it is the default.
 */
using UnityEngine;

namespace EasySteamLeaderboard {
	public enum ESL_ResultCode { Failed, Success, DoesNotExist, TimedOut, SteamworksNotInitialized };
}
