/*
 * Looks up one player on the server and caches that player's record in memory. CheckUserExists
 * clears FinishedPetition and starts the CheckUsername coroutine. That coroutine fetches a
 * semicolon-separated reply and raises the shared GET success or error event. When the first field
 * reads "Already Exists", it copies fields 1 to 30 into private strings. The getters hand those
 * cached fields out, parsing scores to int on each call, so callers should read them once
 * FinishedPetition is true and UsernameExists holds; before that they see whatever an earlier
 * lookup left, or null.
 */
using Plugins.core;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Game.Database
{
	public class PlayersChecker : MonoBehaviour
	{
		/// <summary>
		/// Callers poll this: false while a lookup is in flight, set true after the coroutine has
		/// handled either an error or a reply.
		/// </summary>
		public bool FinishedPetition;
		/// <summary>
		/// Set only when a reply arrives without a transport error; after an error it keeps its
		/// previous value.
		/// </summary>
		public bool UsernameExists;

		/// <summary>
		/// Reply field 1, kept as a string and parsed only when GetHighscore is called.
		/// </summary>
		string _highscorePlayer;

		/// <summary>
		/// Per-theme highscores from reply fields 2 to 13, one for each theme index 0 to 11.
		/// </summary>
		string _highscorePlayerTh1;
		string _highscorePlayerTh2;
		string _highscorePlayerTh3;
		string _highscorePlayerTh4;
		string _highscorePlayerTh5;
		string _highscorePlayerTh6;
		string _highscorePlayerTh7;
		string _highscorePlayerTh8;
		string _highscorePlayerTh9;
		string _highscorePlayerTh10;
		string _highscorePlayerTh11;
		string _highscorePlayerTh12;

		string _plusStars;

		/// <summary>
		/// Per-theme star values from reply fields 15 to 26, handed out unparsed by
		/// GetStarsOfTheme.
		/// </summary>
		string _starPlayerTh1;
		string _starPlayerTh2;
		string _starPlayerTh3;
		string _starPlayerTh4;
		string _starPlayerTh5;
		string _starPlayerTh6;
		string _starPlayerTh7;
		string _starPlayerTh8;
		string _starPlayerTh9;
		string _starPlayerTh10;
		string _starPlayerTh11;
		string _starPlayerTh12;

		/// <summary>
		/// Unlike the other numbers, this one is parsed as soon as the reply arrives, from field
		/// 27.
		/// </summary>
		int _levelReached;
    
		string _securityKey;

		string _saveDataPlayer;
		string _themeDataPlayer;

		/// <summary>
		/// FinishedPetition is reset before the coroutine starts, so a caller waiting on it does
		/// not act on the previous lookup's result.
		/// </summary>
		public void CheckUserExists(string username, Action endEvent) 
		{
			FinishedPetition = false;
			StartCoroutine(CheckUsername(username, endEvent));
		}

		IEnumerator CheckUsername(string username, Action endEvent)
		{
			// The username is URL-escaped and appended to the configured lookup route as the
			// Username parameter.
			string url = core.configs.Saves.Routes.GetPlayerDataUrl + "Username=" + WWW.EscapeURL(username);
			WWW www = new WWW(url);

			// Yields one frame at a time until the download completes.
			while (!www.isDone)
			{
				yield return null;
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Error connecting to DB - " + www.error);
				core.EventDispatcher.OnGETError(www);
			}
			else
			{
				// The success event fires before the reply is parsed, so listeners get the WWW
				// object before the cached fields are updated.
				core.EventDispatcher.OnGETSuccess(www);
				// Reply layout by index: 0 status, 1 overall score, 2 to 13 theme scores, 14 plus
				// stars, 15 to 26 theme stars, 27 level reached, 28 security key, 29 save data, 30
				// theme data.
				string[] data = Encoding.UTF8.GetString(www.bytes).Split(';');
				string userStatus = data[0];

				// Any status other than this exact text counts as an unknown username and leaves
				// the cached fields untouched.
				UsernameExists = userStatus == "Already Exists";

				if (UsernameExists)
				{
					_highscorePlayer = data[1];

					_highscorePlayerTh1 = data[2];
					_highscorePlayerTh2 = data[3];
					_highscorePlayerTh3 = data[4];
					_highscorePlayerTh4 = data[5];
					_highscorePlayerTh5 = data[6];
					_highscorePlayerTh6 = data[7];
					_highscorePlayerTh7 = data[8];
					_highscorePlayerTh8 = data[9];
					_highscorePlayerTh9 = data[10];
					_highscorePlayerTh10 = data[11];
					_highscorePlayerTh11 = data[12];
					_highscorePlayerTh12 = data[13];

					_plusStars = data[14];

					_starPlayerTh1 = data[15];
					_starPlayerTh2 = data[16];
					_starPlayerTh3 = data[17];
					_starPlayerTh4 = data[18];
					_starPlayerTh5 = data[19];
					_starPlayerTh6 = data[20];
					_starPlayerTh7 = data[21];
					_starPlayerTh8 = data[22];
					_starPlayerTh9 = data[23];
					_starPlayerTh10 = data[24];
					_starPlayerTh11 = data[25];
					_starPlayerTh12 = data[26];


					_levelReached = int.Parse(data[27]);
					_securityKey = data[28];

					_saveDataPlayer = data[29];
					_themeDataPlayer = data[30];
				}
			}
			// Reached after both the error and the success branch, so the flag and callback follow
			// a failed request too.
			FinishedPetition = true;
			LaunchCallback(endEvent);
		}

		void LaunchCallback(Action action)
		{
			// A null callback is skipped.
			action?.Invoke();
		}

		#region Get Data
		public int GetHighscore()
		{
			return int.Parse(_highscorePlayer);
		}

		public int GetHighscoreTh1()
		{
			return int.Parse(_highscorePlayerTh1);
		}

		public int GetHighscoreTh2()
		{
			return int.Parse(_highscorePlayerTh2);
		}

		public int GetHighscoreTh3()
		{
			return int.Parse(_highscorePlayerTh3);
		}

		public int GetHighscoreTh4()
		{
			return int.Parse(_highscorePlayerTh4);
		}

		public int GetHighscoreTh5()
		{
			return int.Parse(_highscorePlayerTh5);
		}

		public int GetHighscoreTh6()
		{
			return int.Parse(_highscorePlayerTh6);
		}
		
		public int GetHighscoreTh7()
		{
			return int.Parse(_highscorePlayerTh7);
		}

		public int GetHighscoreTh8()
		{
			return int.Parse(_highscorePlayerTh8);
		}

		public int GetHighscoreTh9()
		{
			return int.Parse(_highscorePlayerTh9);
		}

		public int GetHighscoreTh10()
		{
			return int.Parse(_highscorePlayerTh10);
		}

		public int GetHighscoreTh11()
		{
			return int.Parse(_highscorePlayerTh11);
		}

		public int GetHighscoreTh12()
		{
			return int.Parse(_highscorePlayerTh12);
		}

		/// <summary>
		/// Maps a zero-based theme index to its getter, e.g. theme 3 returns GetHighscoreTh4; any
		/// index outside 0 to 11 falls back to the first theme.
		/// </summary>
		public int GetHighscoreOfTheme(int theme)
		{
			switch (theme)
			{
				case 0:
					return GetHighscoreTh1();
				case 1:
					return GetHighscoreTh2();
				case 2:
					return GetHighscoreTh3();
				case 3:
					return GetHighscoreTh4();
				case 4:
					return GetHighscoreTh5();
				case 5:
					return GetHighscoreTh6();
				case 6:
					return GetHighscoreTh7();
				case 7:
					return GetHighscoreTh8();
				case 8:
					return GetHighscoreTh9();
				case 9:
					return GetHighscoreTh10();
				case 10:
					return GetHighscoreTh11();
				case 11:
					return GetHighscoreTh12();
				default:
					return GetHighscoreTh1();
			}
		}

		/// <summary>
		/// Same index mapping as GetHighscoreOfTheme, returning the raw star string; out-of-range
		/// indexes give the first theme's value.
		/// </summary>
		public string GetStarsOfTheme(int theme)
		{
			switch (theme)
			{
				case 0:
					return _starPlayerTh1;
				case 1:
					return _starPlayerTh2;
				case 2:
					return _starPlayerTh3;
				case 3:
					return _starPlayerTh4;
				case 4:
					return _starPlayerTh5;
				case 5:
					return _starPlayerTh6;
				case 6:
					return _starPlayerTh7;
				case 7:
					return _starPlayerTh8;
				case 8:
					return _starPlayerTh9;
				case 9:
					return _starPlayerTh10;
				case 10:
					return _starPlayerTh11;
				case 11:
					return _starPlayerTh12;
				default:
					return _starPlayerTh1;
			}
		}

		public string GetPlusStars()
		{
			return _plusStars;
		}

		public int GetReachedLevel()
		{
			return _levelReached;
		}

		public string GetSecurityKey()
		{
			return _securityKey;
		}

		public string GetSaveData()
		{
			return _saveDataPlayer;
		}

		public string GetThemeData()
		{
			return _themeDataPlayer;
		}
		#endregion
	}
}
