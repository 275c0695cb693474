/*
 * Hooks the attached UIButton so a click hides the leaderboard screen and shows the game-over
 * screen again.
 */
using Game;
using UnityEngine;

namespace Menus
{
	public class ReturnBack : MonoBehaviour
	{
		public GameObject LeaderboardScreen;    //Leaderboard
		public GameObject GameOverScreen;

		private void Awake()
		{
			EventDelegate.Set(GetComponent<UIButton>().onClick, ReturnToMenu);
		}

		private void ReturnToMenu()
		{
			LeaderboardScreen.SetActive(false);
			GameOverScreen.SetActive(true);
		}
	}
}
