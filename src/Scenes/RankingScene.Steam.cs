using Menus;
using Steamworks;
using UnityEngine;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Steam leaderboard of the Ranking scene: the screen "SteamLeaderboard" with
    /// its LeaderboardShower, the NGUI tabs "GlobalTab" and "FriendsTab" (TabManager, each the
    /// other's OtherTab), the row grid "SteamEntriesGrid" and "LeaderboardFetcher"
    /// (FetchLeaderboardEntries, found by name), which fills the grid from the "SteamEntry" template.
    /// </summary>
    internal static partial class RankingScene
    {
        private static void BuildSteamLeaderboard(Transform canvas)
        {
            var screen = UiNode("SteamLeaderboard", canvas);

            var fetcher = Node("LeaderboardFetcher", screen.transform).AddComponent<FetchLeaderboardEntries>();
            fetcher.Grid = UiNode("SteamEntriesGrid", screen.transform);
            fetcher.EntryPrefab = Template(BuildSteamEntry());

            var globalTab = SteamTab("GlobalTab", screen.transform, "GLOBAL");
            var friendsTab = SteamTab("FriendsTab", screen.transform, "FRIENDS");
            globalTab.OtherTab = friendsTab.gameObject;
            friendsTab.OtherTab = globalTab.gameObject;

            // Its screen swaps with the charts' scroll, opening on the global tab.
            var shower = screen.AddComponent<LeaderboardShower>();
            shower.LeaderboardScreen = screen;
            shower.GameOverScreen = canvas.Find("RankingsScroll").gameObject;
            shower.GlobalTab = globalTab.gameObject;
            shower.FriendsTab = friendsTab.gameObject;
        }

        //A tab: an NGUI button whose click activates it
        private static TabManager SteamTab(string name, Transform parent, string text)
        {
            var tab = UiNode(name, parent);
            tab.AddComponent<UIButton>();
            Label(name + "Text", tab.transform, text);
            return tab.AddComponent<TabManager>();
        }

        //A row of the board: rank, player name and score
        private static GameObject BuildSteamEntry()
        {
            var row = UiNode("SteamEntry", null);
            var entry = row.AddComponent<Entry>();
            entry.LabelRank = Label("LabelRank", row.transform).gameObject;
            entry.LabelName = Label("LabelName", row.transform).gameObject;
            entry.LabelScore = Label("LabelScore", row.transform).gameObject;
            return row;
        }
    }
}
