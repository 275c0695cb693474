/*
 * Holds scene name strings and, in a nested class, an integer position for each scene, all as
 * compile-time constants.
 */
using UnityEngine;

namespace core.configs
{
	public static class Scenes
	{
		public const string PreloadScreen = "_preload";
		public const string LoadScreen = "LoadScreen";
		public const string SynchronizeSoundScreen = "SynchronizeSound";
		public const string MainMenuScreen = "MainMenu";
		public const string SonarScreen = "SonarScene";
		public const string CreditsScreen = "Credits";
		public const string RankingScreen = "Ranking";
		public const string VideoScreen = "GameplayVideoScene";
		public const string Tutorial = "Tutorial";

		/// <summary>
		/// Positions follow their own sequence, not the name list above: SynchScene is 2 and
		/// LoadScene is 3, so changing scenes means editing both classes together.
		/// </summary>
		public static class Order
		{
			public const int PreloadScene = 0;
			public const int MainMenuScene = 1;
			public const int SynchScene = 2;
			public const int LoadScene = 3;
			public const int SonarScene = 4;
			public const int CreditsScene = 5;
			public const int RankingScene = 6;
			public const int TutorialScene = 7;
			public const int VideoScene = 8;
		}
	}
}
