/*
 * Fills a UI grid with rows from the "Feet Traveled" leaderboard. A tab button stores its object's
 * name; on a successful fetch that name picks the global or friends entry list, and each entry
 * becomes one instantiated prefab row under Grid. Fetching never clears old rows, so
 * CleanEntriesGrid must be called first to avoid stacking results.
 */
using System.Collections.Generic;
using core.utilities;
using EasySteamLeaderboard;
using Menus;
using UnityEngine;

namespace Steamworks
{
    public class FetchLeaderboardEntries : MonoBehaviour
    {
        public string AppId;
        public GameObject EntryPrefab;
        public GameObject Grid;

        private string _activeTab;

        public void AssignEntryType(GameObject tab)
        {
            // Only the names "GlobalTab" and "FriendsTab" are matched later; any other name makes
            // a successful fetch add no rows.
            _activeTab = tab.name;
        }

        public void CleanEntriesGrid()
        {
            Grid.transform.DestroyAllChildren();
        }

        public void FetchEntries()
        {
            RFG_ESL_Singleton<EasySteamLeaderboards>.Instance.GetLeaderboard("Feet Traveled",
                result =>
                {
                    // The callback runs after the request completes; a failed result is only
                    // logged, and the grid is left unchanged.
                    if (result.resultCode == ESL_ResultCode.Success)
                    {
                        if (_activeTab == "GlobalTab")
                        {
                            IterateEntries(result.GlobalEntries);
                        }

                        if (_activeTab == "FriendsTab")
                        {
                            IterateEntries(result.FriendsEntries);
                        }
                    }
                    else
                    {
                        Debug.Log($"Failed fecthing data: {result.resultCode}");
                    }
                }, 1, 100);
        }

        private void IterateEntries(List<ESL_LeaderboardEntry> entries)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                CreateEntries(i, entries[i]);
            }
        }

        private void CreateEntries(int id, ESL_LeaderboardEntry entry)
        {
            // Rows step 0.125 units downward by index in world space: index 0 sits at y 0 and
            // index 4 at y -0.5, with x taken from the grid.
            Vector3 pos = new Vector3(Grid.transform.position.x, -0.125f * id);
            Entry newEntry = Instantiate(EntryPrefab, pos, Quaternion.identity, Grid.transform).GetComponent<Entry>();
            // The rank shown is the zero-based list index, so the first entry gets 0.
            newEntry.SetRank(id);
            newEntry.SetName(entry.PlayerName);
            newEntry.SetScore(entry.Score);
        }
    }
}
