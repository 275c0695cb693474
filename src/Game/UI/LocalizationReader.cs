/*
 * Loads the JSON string table for the selected language and hands it to LocalizationManager. The
 * language index comes from the user options at start, or from SetLanguage, and is mapped to a
 * file name. The file is read from the persistent data path, after being copied there from
 * Streaming Assets if it is absent. StartLocalizationReader also starts the player settings once
 * the first read is done.
 */
using System.IO;
using Plugins.core;
using core;
using UnityEngine;

namespace Game.UI
{
	public class LocalizationReader : MonoBehaviour
	{
		public int CurrentLanguage;
		public string FileName;
		public PlayerSettingsController PlayerSettingsController;
		
		private LocalizationManager.LanguageStrings _languagesList;
		private string _jsonResult;

		public void StartLocalizationReader()
		{

			PlatformUtils.CheckExistingPlayerDirectory();

			CheckCurrentLanguage();
			SetFileName();
			ReadFile();
			PlayerSettingsController.StartSettings();
		}

		private void CheckCurrentLanguage()
		{
			CurrentLanguage = PlayerSettingsController.UserOptions.Language;
		}

		public void SetLanguage(int language)
		{
			CurrentLanguage = language;
			SetFileName();
			ReadFile();
		}

		private void SetFileName()
		{
			// Indices outside 0 to 10 leave FileName as it was, so the previous language file is
			// read again.
			switch (CurrentLanguage)
			{
				case (0):
					FileName = "English.json";
					break;
				case (1):
					FileName = "Spanish.json";
					break;
				case (2):
					FileName = "French.json";
					break;
				case (3):
					FileName = "German.json";
					break;
				case (4):
					FileName = "Italian.json";
					break;
				case (5):
					FileName = "Russian.json";
					break;
				case (6):
					FileName = "Chinese.json";
					break;
				case (7):
					FileName = "Japanese.json";
					break;
				case (8):
					FileName = "Korean.json";
					break;
				case (9):
					FileName = "Polish.json";
					break;
				case (10):
					FileName = "PortugueseBrazil.json";
					break;
			}

		}

		private void ReadFile()
		{
			// If the copy fails, the second check skips reading, and LocalizationManager keeps
			// whatever data it already had.
			if (!File.Exists(PlatformPath.GetPersistentPath() + "/" + FileName))
			{
				UnpackMobileFile();
			}

			if (File.Exists(PlatformPath.GetPersistentPath() + "/" + FileName))
			{
				_jsonResult = File.ReadAllText(PlatformPath.GetPersistentPath() + "/" + FileName);
				DeserializeData();
			}
		}

		private void UnpackMobileFile()
		{
			string filePath = Path.Combine(PlatformPath.GetPersistentPath(), FileName);
			string pathToRead = Path.Combine(Application.streamingAssetsPath, FileName);

			Debug.Log("Dest " + filePath + " --- " + pathToRead);
			
			// An up-to-date copy is kept: the unpack is skipped when the destination exists and
			// the source is no newer.
			if (File.Exists(filePath) && File.GetLastWriteTimeUtc(pathToRead) <= File.GetLastWriteTimeUtc(filePath))
				return;

			// A URL-style path, such as Streaming Assets inside an Android package, cannot be read
			// with File. It is fetched through WWW instead and written out as bytes.
			if (pathToRead.Contains("://"))
			{
				WWW www = new WWW(pathToRead);
				while (!www.isDone) {}

				if (string.IsNullOrEmpty(www.error))
				{
					File.WriteAllBytes(filePath, www.bytes);
					_jsonResult = www.text;
				}
				else
				{
					Debug.LogWarning("Error: The file " + FileName + " doesn't exit in the Streaming Assets folder.");
				}

				www.Dispose();
			}
			else
			{
				if (File.Exists(pathToRead))
				{
					File.Copy(pathToRead, filePath, true);
				}
				else
				{
					Debug.LogWarning("Error: The file " + FileName + " doesn't exit in the Streaming Assets folder.");
				}
			}
		}

		private void DeserializeData()
		{
			_languagesList = JsonUtility.FromJson<LocalizationManager.LanguageStrings>(_jsonResult);
			LocalizationManager.SetDataLanguage(_languagesList);
		}
	}
}
