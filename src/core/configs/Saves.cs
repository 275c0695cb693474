/*
 * Names of local save files, prefixes of remote score routes and the query tags that select stored
 * values, all as readonly strings. Routes supply request prefixes ending in a question mark, and
 * Keys supply tag fragments named after stored fields.
 */
using UnityEngine;

namespace core.configs
{
    public static class Saves
    {
        //Local Save Dat
        public static readonly string SAVEDATA_FILE = "savedata.es3";
        public static readonly string SAVEDATA_TEMP_FILE = "savedata_temp.es3";
        public static readonly string SYNCH_FILE = "synchdata.es3";
        public static readonly string THEMES_FILE = "themesdata.es3";
        public static readonly string THEMES_TEMP_FILE = "themesdata_temp.es3";
        /// <summary>
        /// Settings is the only JSON file; the rest share the .es3 extension.
        /// </summary>
        public static readonly string SETTINGS_FILE = "settings.json";
        
        public static readonly string SecretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// Each route string ends in a question mark so that parameters can follow directly.
        /// </summary>
        public static class Routes
        {
            //GetRoutes
            public static readonly string GetAllPlayersUrl = "https://scores.example/GetScore.php?";
            public static readonly string AddNewPlayerUrl = "scores.example/AddNewPlayer.php?";
            public static readonly string UpdateScoreUrl = "scores.example/UpdateScore.php?";
            public static readonly string GetPlayerDataUrl = "https://scores.example/GetUsername.php?";
            public static readonly string GetSecurityKey = "https://scores.example/GetSecurityKey.php?";
        }

        /// <summary>
        /// Every key is the literal "?tag=" followed by a stored field name, which does not always
        /// match the C# name: SynchData uses "synched" and ThemesUnlocked uses "unlocked".
        /// </summary>
        public static class Keys
        {
            //Getting specific Key values on API rows
            public static readonly string Username = "?tag=username";
            public static readonly string Highscore = "?tag=highscore";
            public static readonly string Skin = "?tag=skin";
            public static readonly string Color = "?tag=color";
            public static readonly string SecurityKey = "?tag=securityKey";
            public static readonly string IsGuest = "?tag=isGuest";
            public static readonly string FinishedTutorial = "?tag=finishedTutorial";
            public static readonly string PlusUnlocked = "?tag=plusUnlocked";
            public static readonly string SynchData = "?tag=synched";
            public static readonly string SelectorOn = "?tag=selectorOn";
            public static readonly string ThemesUnlocked = "?tag=unlocked";
            
            //Themes padlocks between 1 and 10
            public static readonly string ThemesInfo1 = "?tag=themesInfo1";
            public static readonly string ThemesInfo2 = "?tag=themesInfo2";
            public static readonly string ThemesInfo3 = "?tag=themesInfo3";
            public static readonly string ThemesInfo4 = "?tag=themesInfo4";
            public static readonly string ThemesInfo5 = "?tag=themesInfo5";
            public static readonly string ThemesInfo6 = "?tag=themesInfo6";
            public static readonly string ThemesInfo7 = "?tag=themesInfo7";
            public static readonly string ThemesInfo8 = "?tag=themesInfo8";
            public static readonly string ThemesInfo9 = "?tag=themesInfo9";
            public static readonly string ThemesInfo10 = "?tag=themesInfo10";
            //Used to unlock plus themes (adrift, high tide)
            public static readonly string ThemesInfo11 = "?tag=themesInfo11";
            public static readonly string ThemesInfo12 = "?tag=themesInfo12";
            //Refer to the stars unlocked in plus mode!
            public static readonly string PlusStars = "?tag=plusStars";
            
            public static readonly string ReachedLevel = "?tag=reachedLevel";
        }
    }
}
