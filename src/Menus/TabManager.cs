/*
 * Leaderboard tab: a click makes the leaderboard fetcher use this tab's entry type, clears its
 * grid and fetches entries, then colours this tab black and the paired OtherTab gray.
 */
using core.utilities;
using UnityEngine;

namespace Menus
{
	public class TabManager : MonoBehaviour
	{
		public GameObject OtherTab;
		private UIButton _button;

		private void Awake()
		{
			_button = GetComponent<UIButton>();
			EventDelegate.Set(_button.onClick, Activate);
		}

		public void Activate()
		{
			Finder.FindLeaderboardFetcher().AssignEntryType(gameObject);
			Finder.FindLeaderboardFetcher().CleanEntriesGrid();
			Finder.FindLeaderboardFetcher().FetchEntries();
			
			_button.defaultColor = core.configs.Colors.Black;
			// OtherTab must carry a TabManager; its Disactivate is private but callable here
			// because both objects are the same class.
			OtherTab.GetComponent<TabManager>().Disactivate();
		}

		private void Disactivate()
		{
			_button.defaultColor = core.configs.Colors.GrayButton;
		}
	}
}
