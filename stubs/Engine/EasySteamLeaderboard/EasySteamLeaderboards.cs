// Stand-in for Easy Steam Leaderboard's EasySteamLeaderboards and its result types: boards are Steam's, so without
// an initialized Steam API a board request calls back with ESL_ResultCode.SteamworksNotInitialized (an upload, whose
// result the game does not read, with an empty one).
// ESL_ResultCode is declared in the game's assembly (src/EasySteamLeaderboard), which this one cannot reference,
// so resultCode is typed dynamic and holds a value of that enum, found by name at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

namespace EasySteamLeaderboard
{
    public class ESL_LeaderboardEntry
    {
        public string PlayerName;
        public string Score;
    }

    public class ESL_LeaderboardResult
    {
        public dynamic resultCode;
        public List<ESL_LeaderboardEntry> GlobalEntries = new List<ESL_LeaderboardEntry>();
        public List<ESL_LeaderboardEntry> FriendsEntries = new List<ESL_LeaderboardEntry>();
    }

    public class ESL_UploadResult
    {
    }

    public class EasySteamLeaderboards : RFG_ESL_Singleton<EasySteamLeaderboards>
    {
        // Steam holds the boards; the stand-in has no Steam client, so only the failure path can be answered.
        public void GetLeaderboard(string leaderboardName, Action<ESL_LeaderboardResult> onComplete, int rangeStart, int rangeEnd)
        {
            onComplete?.Invoke(new ESL_LeaderboardResult { resultCode = Check() });
        }

        public void UploadScoreToLeaderboard(string leaderboardName, int score, Action<ESL_UploadResult> onComplete)
        {
            onComplete?.Invoke(new ESL_UploadResult());
        }

        private static object Check()
        {
            Type codes = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("EasySteamLeaderboard.ESL_ResultCode")).First(t => t != null);
            return Enum.Parse(codes, SteamAPI.IsInitialized ? "Failed" : "SteamworksNotInitialized");
        }
    }
}
