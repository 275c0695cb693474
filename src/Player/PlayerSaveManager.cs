using System.Collections;
using System.Collections.Generic;
using System.IO;
using core;
using core.configs;
using core.utilities;
using Game.UI;
using Plugins.core;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Keeps the player's local save in the ES3 files named in Saves (user data, synch setting,
    /// themes), loads it into PlayerManager, checks the connection to the score server and hands
    /// the run's scores to the server at the end of a theme or a game.
    /// </summary>
    public class PlayerSaveManager : MonoBehaviour
    {
        /// <summary>
        /// True while the scores of a game over or a finished game are being sent. LoadScene clears
        /// it on every scene change.
        /// </summary>
        public bool CheckingGameOverPetition;

        /// <summary>
        /// True while the scores of a finished theme are being sent. LoadScene clears it on every
        /// scene change.
        /// </summary>
        public bool CheckingInGamePetition;

        private const int ThemesCount = 12;
        private const string DefaultUnlockedThemes = "100000000000";

        private static readonly string[] ThemesInfoKeys =
        {
            Saves.Keys.ThemesInfo1, Saves.Keys.ThemesInfo2, Saves.Keys.ThemesInfo3, Saves.Keys.ThemesInfo4,
            Saves.Keys.ThemesInfo5, Saves.Keys.ThemesInfo6, Saves.Keys.ThemesInfo7, Saves.Keys.ThemesInfo8,
            Saves.Keys.ThemesInfo9, Saves.Keys.ThemesInfo10, Saves.Keys.ThemesInfo11, Saves.Keys.ThemesInfo12
        };

        private PlayerManager _playerManager;

        #region Basics

        private void Awake()
        {
            EventDispatcher.POSTSuccessEvent += FinishPetition;
            EventDispatcher.POSTErrorEvent += FinishPetition;
            EventDispatcher.GETSuccessEvent += SetConnected;
            EventDispatcher.GETErrorEvent += SetNotConnected;
        }

        private void Start()
        {
            _playerManager = Finder.FindPlayerManager();

            StartSaveManaging();
        }

        private void OnDestroy()
        {
            EventDispatcher.POSTSuccessEvent -= FinishPetition;
            EventDispatcher.POSTErrorEvent -= FinishPetition;
            EventDispatcher.GETSuccessEvent -= SetConnected;
            EventDispatcher.GETErrorEvent -= SetNotConnected;
        }

        /// <summary>
        /// Turns any data fetched from the server (the _temp files) into the real save, loads the
        /// save into PlayerManager and checks the connection to the score server.
        /// </summary>
        public void StartSaveManaging()
        {
            ApplyTempFile(Saves.SAVEDATA_TEMP_FILE, Saves.SAVEDATA_FILE);
            ApplyTempFile(Saves.THEMES_TEMP_FILE, Saves.THEMES_FILE);

            UpdateCurrentPlayer();

            StartCoroutine(CheckConnection(false));
        }

        /// <summary>
        /// Loads the saved user data into PlayerManager. A username counts as set while a save
        /// file exists, for a guest too.
        /// </summary>
        public void UpdateCurrentPlayer()
        {
            _playerManager.SetUsernameFromLocal(GetLocalUsername());
            _playerManager.SetHighscoreFromLocal(GetHighscore());
            _playerManager.SetSelectedColor(GetPlayersColor());
            _playerManager.SetSecurityKey(GetSecurityKey());
            _playerManager.SetIsGuestFromLocal(GetIsGuest());
            _playerManager.SetFinishedTutorial(GetFinishedTutorial());
            _playerManager.SetPlusUnlocked(GetPlusUnlocked());

            _playerManager.UsernameSet = ES3.FileExists(Saves.SAVEDATA_FILE);
        }

        #endregion

        #region New players

        /// <summary>
        /// Starts the save of a new user with PlayerManager's name and colour. The server does not
        /// know the user yet, so no security key is kept.
        /// </summary>
        public void SetNewUser()
        {
            SaveNewPlayer(_playerManager.Username, false);

            UpdateCurrentPlayer();
        }

        /// <summary>
        /// Starts the save of a guest. A guest has no username, so its scores never reach the
        /// server.
        /// </summary>
        public void SetNewGuest()
        {
            SaveNewPlayer("", true);

            // PlayerManager has already set its own guest data, so only the flag is set here.
            _playerManager.UsernameSet = true;
        }

        private void SaveNewPlayer(string username, bool isGuest)
        {
            ES3.Save(Saves.Keys.Username, username, Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.IsGuest, isGuest, Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.Color, _playerManager.Color, Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.SecurityKey, "", Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.FinishedTutorial, false, Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.PlusUnlocked, false, Saves.SAVEDATA_FILE);
            ES3.Save(Saves.Keys.Highscore, 0, Saves.SAVEDATA_FILE);
        }

        #endregion

        #region Recovered account

        /// <summary>
        /// Writes a save recovered from the server (hex of the uploaded savedata file) to the temp
        /// file, puts the server's username, highscore and key in it and makes it the real save.
        /// </summary>
        public void WriteTempSaveFile(string savedata, string username, int highscore, string securityKey)
        {
            File.WriteAllBytes(GetFullPath(Saves.SAVEDATA_TEMP_FILE), VarHelper.StringToByteArray(savedata));

            ES3.Save(Saves.Keys.Username, username, Saves.SAVEDATA_TEMP_FILE);
            ES3.Save(Saves.Keys.Highscore, highscore, Saves.SAVEDATA_TEMP_FILE);
            ES3.Save(Saves.Keys.SecurityKey, securityKey, Saves.SAVEDATA_TEMP_FILE);
            ES3.Save(Saves.Keys.IsGuest, false, Saves.SAVEDATA_TEMP_FILE);

            ApplyTempFile(Saves.SAVEDATA_TEMP_FILE, Saves.SAVEDATA_FILE);

            UpdateCurrentPlayer();
        }

        /// <summary>
        /// Writes the themes data recovered from the server (hex of the uploaded themesdata file)
        /// to the temp file and makes it the real themes save.
        /// </summary>
        public void WriteTempThemeFile(string themedata)
        {
            File.WriteAllBytes(GetFullPath(Saves.THEMES_TEMP_FILE), VarHelper.StringToByteArray(themedata));

            ApplyTempFile(Saves.THEMES_TEMP_FILE, Saves.THEMES_FILE);
        }

        //A temp file replaces its main file and is removed
        private static void ApplyTempFile(string tempFile, string file)
        {
            if (!ES3.FileExists(tempFile)) return;

            File.Copy(GetFullPath(tempFile), GetFullPath(file), true);
            ES3.DeleteFile(tempFile);
        }

        private static string GetFullPath(string file)
        {
            return Path.Combine(PlatformPath.GetPersistentPath(), file);
        }

        #endregion

        #region User data

        /// <summary>
        /// The saved username; empty for a guest or when nothing is saved.
        /// </summary>
        public string GetLocalUsername()
        {
            return ES3.Load(Saves.Keys.Username, Saves.SAVEDATA_FILE, "");
        }

        /// <summary>
        /// The saved colour index (1-10), 1 when nothing is saved.
        /// </summary>
        public int GetPlayersColor()
        {
            return ES3.Load(Saves.Keys.Color, Saves.SAVEDATA_FILE, 1);
        }

        /// <summary>
        /// True when the save belongs to a guest.
        /// </summary>
        public bool GetIsGuest()
        {
            return ES3.Load(Saves.Keys.IsGuest, Saves.SAVEDATA_FILE, false);
        }

        /// <summary>
        /// True once the tutorial has been finished.
        /// </summary>
        public bool GetFinishedTutorial()
        {
            return ES3.Load(Saves.Keys.FinishedTutorial, Saves.SAVEDATA_FILE, false);
        }

        /// <summary>
        /// True once the game has been finished and Mode Plus unlocked.
        /// </summary>
        public bool GetPlusUnlocked()
        {
            return ES3.Load(Saves.Keys.PlusUnlocked, Saves.SAVEDATA_FILE, false);
        }

        private static int GetHighscore()
        {
            return ES3.Load(Saves.Keys.Highscore, Saves.SAVEDATA_FILE, 0);
        }

        private static string GetSecurityKey()
        {
            return ES3.Load(Saves.Keys.SecurityKey, Saves.SAVEDATA_FILE, "");
        }

        /// <summary>
        /// Keeps the key the server gave a new player, so later scores update its row.
        /// </summary>
        public void SaveSecurityKey(string securityKey)
        {
            ES3.Save(Saves.Keys.SecurityKey, securityKey, Saves.SAVEDATA_FILE);
        }

        /// <summary>
        /// Saves whether the tutorial is finished; UpdateCurrentPlayer hands it to PlayerManager.
        /// </summary>
        public void SaveFinishedTutorial(bool finished)
        {
            ES3.Save(Saves.Keys.FinishedTutorial, finished, Saves.SAVEDATA_FILE);
        }

        /// <summary>
        /// Saves whether Mode Plus is unlocked.
        /// </summary>
        public void SavePlusUnlocked(bool unlocked)
        {
            ES3.Save(Saves.Keys.PlusUnlocked, unlocked, Saves.SAVEDATA_FILE);
        }

        #endregion

        #region Synch

        /// <summary>
        /// 1 once the sound has been synchronised, 0 before.
        /// </summary>
        public int GetSynchSettings()
        {
            return ES3.Load(Saves.Keys.SynchData, Saves.SYNCH_FILE, 0);
        }

        /// <summary>
        /// Saves the synch setting; called on the type by PlayerManager once the sound is
        /// synchronised.
        /// </summary>
        public static void SaveSynchSetting(int value)
        {
            ES3.Save(Saves.Keys.SynchData, value, Saves.SYNCH_FILE);
        }

        #endregion

        #region Themes

        /// <summary>
        /// True when Play opens the themes selector; false when nothing is saved.
        /// </summary>
        public bool GetSelectorOn()
        {
            return ES3.Load(Saves.Keys.SelectorOn, Saves.THEMES_FILE, false);
        }

        /// <summary>
        /// Saves whether Play opens the themes selector.
        /// </summary>
        public void SaveSelectorOn(bool showSelector)
        {
            ES3.Save(Saves.Keys.SelectorOn, showSelector, Saves.THEMES_FILE);
        }

        /// <summary>
        /// One character per theme, '1' unlocked and '0' locked; only the first is unlocked when
        /// nothing is saved.
        /// </summary>
        public string GetUnlockedThemes()
        {
            return ES3.Load(Saves.Keys.ThemesUnlocked, Saves.THEMES_FILE, DefaultUnlockedThemes);
        }

        /// <summary>
        /// Saves the unlocked themes, one '1' or '0' per theme.
        /// </summary>
        public void SaveUnlockedThemes(string unlockedThemes)
        {
            ES3.Save(Saves.Keys.ThemesUnlocked, unlockedThemes, Saves.THEMES_FILE);
        }

        /// <summary>
        /// True when the theme after the active one is unlocked.
        /// </summary>
        public bool NextThemeIsUnlocked(int activeSong)
        {
            return GetUnlockedThemes()[activeSong + 1] == '1';
        }

        /// <summary>
        /// The index of the last unlocked theme, the page the themes selector opens on.
        /// </summary>
        public int GetLastUnlocked()
        {
            return GetUnlockedThemes().LastIndexOf('1');
        }

        /// <summary>
        /// The twelve themes' info joined, each "number:score:star;".
        /// </summary>
        public string GetThemesInfo()
        {
            var themesInfo = "";
            for (var i = 0; i < ThemesCount; i++)
            {
                themesInfo += GetThemeInfo(i);
            }

            return themesInfo;
        }

        private static string GetThemeInfo(int theme)
        {
            return ES3.Load(ThemesInfoKeys[theme], Saves.THEMES_FILE, (theme + 1) + ":0:false;");
        }

        //Score and star of a theme, from "number:score:star;"
        private static string[] GetThemeFields(int theme)
        {
            return GetThemeInfo(theme).TrimEnd(';').Split(':');
        }

        private static int GetPlusStars()
        {
            return ES3.Load(Saves.Keys.PlusStars, Saves.THEMES_FILE, 0);
        }

        private static int GetReachedLevel()
        {
            return ES3.Load(Saves.Keys.ReachedLevel, Saves.THEMES_FILE, 0);
        }

        /// <summary>
        /// Saves the whole themes data: selector shown, unlocked themes, each theme's
        /// "number:score:star;" info, and the Plus mode stars and reached level.
        /// </summary>
        public void SaveThemesLocal(bool showSelector, string unlockedThemes, string theme1, string theme2,
            string theme3, string theme4, string theme5, string theme6, string theme7, string theme8,
            string theme9, string theme10, string theme11, string theme12, int plusStars, int reachedLevel)
        {
            ES3.Save(Saves.Keys.SelectorOn, showSelector, Saves.THEMES_FILE);
            ES3.Save(Saves.Keys.ThemesUnlocked, unlockedThemes, Saves.THEMES_FILE);

            var themesInfo = new[] { theme1, theme2, theme3, theme4, theme5, theme6, theme7, theme8, theme9, theme10, theme11, theme12 };
            for (var i = 0; i < ThemesCount; i++)
            {
                ES3.Save(ThemesInfoKeys[i], themesInfo[i], Saves.THEMES_FILE);
            }

            ES3.Save(Saves.Keys.PlusStars, plusStars, Saves.THEMES_FILE);
            ES3.Save(Saves.Keys.ReachedLevel, reachedLevel, Saves.THEMES_FILE);
        }

        #endregion

        #region Scores

        /// <summary>
        /// Keeps the scores of a game over or a finished game and sends them to the server.
        /// GameOverFinishedRequests is raised when the request ends.
        /// </summary>
        public void CheckGameOverScores()
        {
            var theme = GetCurrentTheme();
            SaveRunScores(theme);

            if (CheckingGameOverPetition) return;
            CheckingGameOverPetition = true;

            StartCoroutine(SendScores(theme));
        }

        /// <summary>
        /// Keeps the scores of a finished theme and sends them to the server.
        /// GameOverFinishedRequests is raised when the request ends.
        /// </summary>
        public void CheckFinishedScores()
        {
            var theme = GetCurrentTheme();
            SaveRunScores(theme);

            if (CheckingInGamePetition) return;
            CheckingInGamePetition = true;

            StartCoroutine(SendScores(theme));
        }

        //The theme being played, read when the scores are handed over (NextTheme moves LevelOn on
        //right after); the final song (12) counts as the last theme, as on a retry
        private static int GetCurrentTheme()
        {
            return Mathf.Min(PlayerPrefs.GetInt("LevelOn"), ThemesCount - 1);
        }

        private static bool IsModeDefault()
        {
            return Finder.FindGameManager().GetModePlaying() == "Default";
        }

        //A better score is kept: the theme's score and star in Default mode, the highscore with
        //its stars and reached level in Plus mode
        private void SaveRunScores(int theme)
        {
            var score = _playerManager.Score;

            if (IsModeDefault())
            {
                var themeFields = GetThemeFields(theme);
                var star = themeFields[2] == "true" || Finder.FindScoreManager().IsStarActive();

                if (score > int.Parse(themeFields[1]))
                {
                    themeFields[1] = score.ToString();
                }

                ES3.Save(ThemesInfoKeys[theme], themeFields[0] + ":" + themeFields[1] + ":" + (star ? "true" : "false") + ";", Saves.THEMES_FILE);
            }
            else if (score > GetHighscore())
            {
                ES3.Save(Saves.Keys.Highscore, score, Saves.SAVEDATA_FILE);
                ES3.Save(Saves.Keys.PlusStars, FindObjectOfType<StarSpreeManager>().SpreeStarsRecievedPlus, Saves.THEMES_FILE);
                ES3.Save(Saves.Keys.ReachedLevel, theme + 1, Saves.THEMES_FILE);
            }

            UpdateCurrentPlayer();
        }

        //A player with no security key is new to the server and is posted whole; a known one has
        //its chart updated (theme charts 1-12, Plus chart 0)
        private IEnumerator SendScores(int theme)
        {
            // The callers show their loading screen after handing the scores, so the request
            // starts a frame later and its end always comes after that.
            yield return null;

            var username = GetLocalUsername();

            if (GetSecurityKey() == "")
            {
                var themesScores = new List<int>();
                var themesStars = new List<string>();
                for (var i = 0; i < ThemesCount; i++)
                {
                    var themeFields = GetThemeFields(i);
                    themesScores.Add(int.Parse(themeFields[1]));
                    themesStars.Add(themeFields[2]);
                }

                Finder.FindPlayersInserter().PostPlayer(username, GetHighscore(), themesScores, GetPlusStars(), themesStars, GetReachedLevel());
            }
            else if (IsModeDefault())
            {
                var themeFields = GetThemeFields(theme);

                Finder.FindPlayersUpdater().UpdatePlayer(username, int.Parse(themeFields[1]), themeFields[2], "true", theme + 1, GetReachedLevel());
            }
            else
            {
                Finder.FindPlayersUpdater().UpdatePlayer(username, GetHighscore(), GetPlusStars().ToString(), "false", 0, GetReachedLevel());
            }
        }

        //The inserter and the updater end every request with POSTSuccess or POSTError
        private void FinishPetition()
        {
            if (!CheckingInGamePetition && !CheckingGameOverPetition) return;

            if (CheckingInGamePetition) CheckingInGamePetition = false;
            else CheckingGameOverPetition = false;

            EventDispatcher.OnGameOverFinishedRequests();
        }

        #endregion

        #region Connection

        /// <summary>
        /// Asks the score server for a chart and raises Connection when it answers, NoConnection
        /// when it does not.
        /// </summary>
        public void GetConnectionPopup()
        {
            StartCoroutine(CheckConnection(true));
        }

        private IEnumerator CheckConnection(bool raiseEvents)
        {
            var www = new WWW(Saves.Routes.GetAllPlayersUrl + "LoadMode=0");
            yield return www;

            _playerManager.IsConnected = string.IsNullOrEmpty(www.error);

            if (!raiseEvents) yield break;

            if (_playerManager.IsConnected) EventDispatcher.OnConnection();
            else EventDispatcher.OnNoConnection();
        }

        //Every request to the server tells whether the game is still connected
        private void SetConnected(WWW result)
        {
            _playerManager.IsConnected = true;
        }

        private void SetNotConnected(WWW result)
        {
            _playerManager.IsConnected = false;
        }

        #endregion
    }
}
