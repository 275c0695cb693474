/*
 * Holds the active language's text and pushes it to the UI. SetDataLanguage takes a
 * LanguageStrings object and keeps its StringKeys for reflection lookups. It then rebuilds
 * DictionaryLanguages as a flat key-to-text map and asks every Localize component that Resources
 * can find to refresh. Text can be read in two ways: by dictionary key, where the nested language,
 * credits and theme names share one key space with the rest, or by StringKeys field name through
 * GetValueByVarName. Both stores are static and stay empty until the first SetDataLanguage call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;
using Game.UI;

namespace core
{
    public static class LocalizationManager
    {
        /// <summary>
        /// Flat map from key to translated text, replaced by a new instance on every
        /// SetDataLanguage call and null before the first one, so reading it earlier throws
        /// NullReferenceException. Keys are ordinal and case-sensitive. Most keys repeat a
        /// StringKeys field name. Nested fields go in under their bare names, for example "english"
        /// or "theme3", and CreditsKeys.usingTech goes in under "using".
        /// </summary>
        public static Dictionary<string, string> DictionaryLanguages;

        /// <summary>
        /// The active language's strings, kept by SetDataLanguage for GetValueByVarName.
        /// </summary>
        private static StringKeys _currentStrings;

        /// <summary>
        /// Reads a StringKeys field by name through reflection, not the dictionary, from the
        /// active language's strings.
        /// </summary>
        public static string GetValueByVarName(string variableName)
        {
            // The lookup matches the exact, case-sensitive name and only searches fields declared
            // on StringKeys itself. Nested names such as "english" or "theme1" are therefore not
            // found here and must be read from DictionaryLanguages.
            Type type = typeof(LocalizationManager.StringKeys);
            Debug.Log("HAAAAAA " + variableName);
            // Both flags are required: GetField with Public alone finds no instance fields, and
            // every StringKeys field is an instance field.
            FieldInfo fi_instance = type.GetField(variableName, BindingFlags.Public | BindingFlags.Instance);

            // An unknown name leaves fi_instance null, and the null-conditional operator then
            // returns null instead of throwing. For a known name such as "play", the value is read
            // from _currentStrings. Before SetDataLanguage has run, that target is null, and
            // reflection rejects a null target for an instance field, so SetDataLanguage must come
            // first.
            return fi_instance?.GetValue(_currentStrings).ToString();
        }

        /// <summary>
        /// Switches the active language. languageStrings and its MyStrings must be non-null,
        /// because SetDictionary dereferences MyStrings and its three nested groups for entries.
        /// </summary>
        public static void SetDataLanguage(LanguageStrings languageStrings)
        {
            // Stored before the refresh below, so GetValueByVarName already returns the new
            // language while components update.
            _currentStrings = languageStrings.MyStrings;
            // Both stores are rebuilt before UpdateSceneTexts runs, so whichever store a component
            // reads during its refresh already holds the new language, not a mix of old and new.
            SetDictionary(languageStrings);
            UpdateSceneTexts();
        }

        /// <summary>
        /// Can also be called on its own to re-apply the current language without rebuilding either
        /// store.
        /// </summary>
        public static void UpdateSceneTexts()
        {
            // Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets such
            // as prefabs, not only active scene objects. Hidden panels are therefore refreshed too
            // and show the right language when they are opened later.
            var localizers = Resources.FindObjectsOfTypeAll<Localize>().ToList();

            // Loops over a snapshot taken by ToList, so a Localize component created during the
            // loop is not visited until the next refresh.
            for (int i = 0; i < localizers.Count; i++)
            {
                localizers[i].UpdateLocalValue();

            }


        }

        /// <summary>
        /// Copies every StringKeys value into the dictionary, one Add per key. Every key must be
        /// unique within a call: Dictionary.Add throws ArgumentException on a duplicate, and that
        /// aborts the rest of the rebuild.
        /// </summary>
        static void SetDictionary(LanguageStrings languageStrings)
        {
            // A new instance each call means keys from the previous language never linger and
            // cannot clash with this call's Adds. Because the field is assigned before any Add, a
            // throw partway through leaves readers with a partly filled map, not the previous one.
            DictionaryLanguages = new Dictionary<string, string>();

            //MAIN MENU BUTTONS
            DictionaryLanguages.Add("play", languageStrings.MyStrings.play);
            // Adding a translatable string takes a new StringKeys field plus a matching Add here.
            // A field with no Add is reachable only through GetValueByVarName.
            DictionaryLanguages.Add("options", languageStrings.MyStrings.options);
            DictionaryLanguages.Add("credits", languageStrings.MyStrings.credits);
            DictionaryLanguages.Add("mode", languageStrings.MyStrings.mode);
            DictionaryLanguages.Add("ranking", languageStrings.MyStrings.ranking);
            DictionaryLanguages.Add("exit", languageStrings.MyStrings.exit);

            //SETTINGS
            DictionaryLanguages.Add("headphones", languageStrings.MyStrings.headphones);
            // Dictionary accepts null values, so a field that holds no text is stored as a null
            // entry instead of failing here. A reader then gets null for that key, not a
            // missing-key error.
            DictionaryLanguages.Add("settings", languageStrings.MyStrings.settings);
            DictionaryLanguages.Add("synchBtn", languageStrings.MyStrings.synchBtn);
            DictionaryLanguages.Add("back", languageStrings.MyStrings.back);
            DictionaryLanguages.Add("securityKeyBtn", languageStrings.MyStrings.securityKeyBtn);
            DictionaryLanguages.Add("fullscreen", languageStrings.MyStrings.fullscreen);
            DictionaryLanguages.Add("musicOpt", languageStrings.MyStrings.musicOpt);
            DictionaryLanguages.Add("language", languageStrings.MyStrings.language);



            //USERNAME

            DictionaryLanguages.Add("usernameText", languageStrings.MyStrings.usernameText);
            DictionaryLanguages.Add("maxCharsUsername", languageStrings.MyStrings.maxCharsUsername);
            DictionaryLanguages.Add("accept", languageStrings.MyStrings.accept);
            DictionaryLanguages.Add("chooseColor", languageStrings.MyStrings.chooseColor);
            DictionaryLanguages.Add("wrongUsername", languageStrings.MyStrings.wrongUsername);

            //Synch Panel

            DictionaryLanguages.Add("synchFirstTitlePcKeyboard", languageStrings.MyStrings.synchFirstTitlePcKeyboard);

            DictionaryLanguages.Add("synchFirstTitlePc2", languageStrings.MyStrings.synchFirstTitlePc2);


            DictionaryLanguages.Add("synchFirstTitleMobile", languageStrings.MyStrings.synchFirstTitleMobile);


            DictionaryLanguages.Add("synchScndTitlePcKeyboard", languageStrings.MyStrings.synchScndTitlePcKeyboard);


            DictionaryLanguages.Add("synchScndTitleMobile", languageStrings.MyStrings.synchScndTitleMobile);


            DictionaryLanguages.Add("synchFollowBeat", languageStrings.MyStrings.synchFollowBeat);

            DictionaryLanguages.Add("synchFinished", languageStrings.MyStrings.synchFinished);

            //In game UI
            // 1) Spawn Info UI

            DictionaryLanguages.Add("score", languageStrings.MyStrings.score);
            // Score and highscore each have a separate game-over key, so the two contexts can
            // carry different wording.
            DictionaryLanguages.Add("scoreGameOver", languageStrings.MyStrings.scoreGameOver);

            DictionaryLanguages.Add("highscore", languageStrings.MyStrings.highscore);
            DictionaryLanguages.Add("highscoreGameOver", languageStrings.MyStrings.highscoreGameOver);

            DictionaryLanguages.Add("pause", languageStrings.MyStrings.pause);
            DictionaryLanguages.Add("gameover", languageStrings.MyStrings.gameover);
            DictionaryLanguages.Add("rank", languageStrings.MyStrings.rank);
            DictionaryLanguages.Add("player", languageStrings.MyStrings.player);
            DictionaryLanguages.Add("level", languageStrings.MyStrings.level);
            DictionaryLanguages.Add("scoreRanking", languageStrings.MyStrings.scoreRanking);

            //CREDITS
            DictionaryLanguages.Add("creditsTitle", languageStrings.MyStrings.creditsTitle);
            DictionaryLanguages.Add("creditsName", languageStrings.MyStrings.creditsName);


            //RECOVER PANEL
            DictionaryLanguages.Add("recoverAccountBtn", languageStrings.MyStrings.recoverAccountBtn);
            DictionaryLanguages.Add("typeHere", languageStrings.MyStrings.typeHere);
            DictionaryLanguages.Add("recoverDescription", languageStrings.MyStrings.recoverDescription);
            DictionaryLanguages.Add("wrongSecurityKey", languageStrings.MyStrings.wrongSecurityKey);

            //GUEST REGISTER PANEL
            DictionaryLanguages.Add("internetErrGuest", languageStrings.MyStrings.internetErrGuest);
            DictionaryLanguages.Add("guestIntroMsg", languageStrings.MyStrings.guestIntroMsg);
            DictionaryLanguages.Add("createUser", languageStrings.MyStrings.createUser);
            DictionaryLanguages.Add("checkConnection", languageStrings.MyStrings.checkConnection);

            //OPTIONS PANEL
            DictionaryLanguages.Add("resolution", languageStrings.MyStrings.resolution);
            DictionaryLanguages.Add("audioOptions", languageStrings.MyStrings.audioOptions);
            DictionaryLanguages.Add("twitterConnect", languageStrings.MyStrings.twitterConnect);


            //TWITTER LINK
            DictionaryLanguages.Add("twitterPinTitle", languageStrings.MyStrings.twitterPinTitle);
            DictionaryLanguages.Add("wrongPinNumber", languageStrings.MyStrings.wrongPinNumber);
            DictionaryLanguages.Add("securityKeyShower", languageStrings.MyStrings.securityKeyShower);
            DictionaryLanguages.Add("securityKeyDescr", languageStrings.MyStrings.securityKeyDescr);
            DictionaryLanguages.Add("unlinkTwitter", languageStrings.MyStrings.unlinkTwitter);


            //IN GAME PANEL
            DictionaryLanguages.Add("hold", languageStrings.MyStrings.hold);
            DictionaryLanguages.Add("release", languageStrings.MyStrings.release);
            DictionaryLanguages.Add("danger", languageStrings.MyStrings.danger);
            DictionaryLanguages.Add("tutorial", languageStrings.MyStrings.tutorial);

            //EXIT PANEL
            DictionaryLanguages.Add("skipWarning", languageStrings.MyStrings.skipWarning);
            DictionaryLanguages.Add("exitMsg", languageStrings.MyStrings.exitMsg);
            DictionaryLanguages.Add("networkErr", languageStrings.MyStrings.networkErr);
            DictionaryLanguages.Add("guestSecondaryMsg", languageStrings.MyStrings.guestSecondaryMsg);
            DictionaryLanguages.Add("networkCheckErr", languageStrings.MyStrings.networkCheckErr);
            DictionaryLanguages.Add("sound", languageStrings.MyStrings.sound);

            DictionaryLanguages.Add("yes", languageStrings.MyStrings.yes);
            DictionaryLanguages.Add("no", languageStrings.MyStrings.no);

            //SAVING PANEL
            DictionaryLanguages.Add("savingTitle", languageStrings.MyStrings.savingTitle);
            DictionaryLanguages.Add("savingThemeData", languageStrings.MyStrings.savingThemeData);




            //CONTROLS PANEL
            DictionaryLanguages.Add("controls", languageStrings.MyStrings.controls);
            DictionaryLanguages.Add("mainAttack", languageStrings.MyStrings.mainAttack);
            DictionaryLanguages.Add("dualAttack", languageStrings.MyStrings.dualAttack);
            DictionaryLanguages.Add("pauseControl", languageStrings.MyStrings.pauseControl);
            DictionaryLanguages.Add("applyControl", languageStrings.MyStrings.applyControl);
            DictionaryLanguages.Add("anyButton", languageStrings.MyStrings.anyButton);
            DictionaryLanguages.Add("resetControls", languageStrings.MyStrings.resetControls);

            DictionaryLanguages.Add("keyboardTitle", languageStrings.MyStrings.keyboardTitle);
            DictionaryLanguages.Add("controllerTitle", languageStrings.MyStrings.controllerTitle);

            DictionaryLanguages.Add("cancel", languageStrings.MyStrings.cancel);
            DictionaryLanguages.Add("up", languageStrings.MyStrings.up);
            DictionaryLanguages.Add("down", languageStrings.MyStrings.down);
            DictionaryLanguages.Add("left", languageStrings.MyStrings.left);
            DictionaryLanguages.Add("right", languageStrings.MyStrings.right);
            DictionaryLanguages.Add("next", languageStrings.MyStrings.next);

            DictionaryLanguages.Add("rankingErr", languageStrings.MyStrings.rankingErr);
            DictionaryLanguages.Add("successTweet", languageStrings.MyStrings.successTweet);

            DictionaryLanguages.Add("anyKey", languageStrings.MyStrings.anyKey);


            //RESULTS PANEL
            DictionaryLanguages.Add("tagFirst", languageStrings.MyStrings.tagFirst);
            DictionaryLanguages.Add("tagScnd", languageStrings.MyStrings.tagScnd);
            DictionaryLanguages.Add("tagThird", languageStrings.MyStrings.tagThird);

            DictionaryLanguages.Add("recapSpawned", languageStrings.MyStrings.recapSpawned);
            DictionaryLanguages.Add("recapDestroyed", languageStrings.MyStrings.recapDestroyed);
            DictionaryLanguages.Add("recapGood", languageStrings.MyStrings.recapGood);
            DictionaryLanguages.Add("recapPerfect", languageStrings.MyStrings.recapPerfect);
            DictionaryLanguages.Add("recapChain", languageStrings.MyStrings.recapChain);
            DictionaryLanguages.Add("miss", languageStrings.MyStrings.miss);
            DictionaryLanguages.Add("locked", languageStrings.MyStrings.locked);

            // The tweet fragments and "points" are stored as separate entries. This method does no
            // joining or formatting of them.
            DictionaryLanguages.Add("tweetFirstPartDefault", languageStrings.MyStrings.tweetFirstPartDefault);
            DictionaryLanguages.Add("tweetScndPartDefault", languageStrings.MyStrings.tweetScndPartDefault);
            DictionaryLanguages.Add("tweetFirstPartPlus", languageStrings.MyStrings.tweetFirstPartPlus);
            DictionaryLanguages.Add("tweetScndPartPlus", languageStrings.MyStrings.tweetScndPartPlus);
            DictionaryLanguages.Add("points", languageStrings.MyStrings.points);
            DictionaryLanguages.Add("tweetLastPart", languageStrings.MyStrings.tweetLastPart);
            DictionaryLanguages.Add("results", languageStrings.MyStrings.results);

            //SINGLE SPAWN
            DictionaryLanguages.Add("delay", languageStrings.MyStrings.delay);
            DictionaryLanguages.Add("destroy", languageStrings.MyStrings.destroy);
            DictionaryLanguages.Add("enemies", languageStrings.MyStrings.enemies);
            DictionaryLanguages.Add("combinedEnemies", languageStrings.MyStrings.combinedEnemies);
            DictionaryLanguages.Add("extendedEnemies", languageStrings.MyStrings.extendedEnemies);
            DictionaryLanguages.Add("tap", languageStrings.MyStrings.tap);
            DictionaryLanguages.Add("touchandhold", languageStrings.MyStrings.touchandhold);
            DictionaryLanguages.Add("doubletap", languageStrings.MyStrings.doubletap);

            //SEGMENT PATTERN
            DictionaryLanguages.Add("mission", languageStrings.MyStrings.mission);
            DictionaryLanguages.Add("objective", languageStrings.MyStrings.objective);

            DictionaryLanguages.Add("guest", languageStrings.MyStrings.guest);

            //LANGUAGES
            DictionaryLanguages.Add("english", languageStrings.MyStrings.languages.english);
            // The LanguagesKeys values join the same flat key space with no prefix, so a language
            // name must not match any other key, or Add throws. MyStrings.languages must be
            // non-null, or these lines throw NullReferenceException.
            DictionaryLanguages.Add("spanish", languageStrings.MyStrings.languages.spanish);
            DictionaryLanguages.Add("french", languageStrings.MyStrings.languages.french);
            DictionaryLanguages.Add("german", languageStrings.MyStrings.languages.german);
            DictionaryLanguages.Add("italian", languageStrings.MyStrings.languages.italian);
            DictionaryLanguages.Add("russian", languageStrings.MyStrings.languages.russian);
            DictionaryLanguages.Add("chinese", languageStrings.MyStrings.languages.chinese);
            DictionaryLanguages.Add("japanese", languageStrings.MyStrings.languages.japanese);
            DictionaryLanguages.Add("korean", languageStrings.MyStrings.languages.korean);
            DictionaryLanguages.Add("polish", languageStrings.MyStrings.languages.polish);
            DictionaryLanguages.Add("portuguese", languageStrings.MyStrings.languages.portuguese);

            //All credits titles

            DictionaryLanguages.Add("director", languageStrings.MyStrings.creditsAllTitles.director);
            DictionaryLanguages.Add("gamedesign", languageStrings.MyStrings.creditsAllTitles.gamedesign);
            DictionaryLanguages.Add("art", languageStrings.MyStrings.creditsAllTitles.art);
            DictionaryLanguages.Add("programming", languageStrings.MyStrings.creditsAllTitles.programming);
            DictionaryLanguages.Add("main_programming", languageStrings.MyStrings.creditsAllTitles.main_programming);
            DictionaryLanguages.Add("additional_programming", languageStrings.MyStrings.creditsAllTitles.additional_programming);
            DictionaryLanguages.Add("technicalart", languageStrings.MyStrings.creditsAllTitles.technicalart);
            DictionaryLanguages.Add("music", languageStrings.MyStrings.creditsAllTitles.music);
            DictionaryLanguages.Add("audio", languageStrings.MyStrings.creditsAllTitles.audio);
            DictionaryLanguages.Add("qa", languageStrings.MyStrings.creditsAllTitles.qa);
            DictionaryLanguages.Add("localization", languageStrings.MyStrings.creditsAllTitles.localization);
            DictionaryLanguages.Add("pr", languageStrings.MyStrings.creditsAllTitles.pr);
            DictionaryLanguages.Add("port", languageStrings.MyStrings.creditsAllTitles.port);
            DictionaryLanguages.Add("thanks1", languageStrings.MyStrings.creditsAllTitles.thanks1);
            DictionaryLanguages.Add("thanks2", languageStrings.MyStrings.creditsAllTitles.thanks2);
            // The key is "using" but the field is usingTech, so this is the one credits entry
            // whose key differs from its field name.
            DictionaryLanguages.Add("using", languageStrings.MyStrings.creditsAllTitles.usingTech);
            DictionaryLanguages.Add("developed", languageStrings.MyStrings.creditsAllTitles.developed);
            DictionaryLanguages.Add("powered", languageStrings.MyStrings.creditsAllTitles.powered);

            // Theme names are flattened as "theme1" to "theme12", one key per ThemeKeys field.
            // MyStrings.themeNames must be non-null, like the other nested groups.
            DictionaryLanguages.Add("theme1", languageStrings.MyStrings.themeNames.theme1);
            DictionaryLanguages.Add("theme2", languageStrings.MyStrings.themeNames.theme2);
            DictionaryLanguages.Add("theme3", languageStrings.MyStrings.themeNames.theme3);
            DictionaryLanguages.Add("theme4", languageStrings.MyStrings.themeNames.theme4);
            DictionaryLanguages.Add("theme5", languageStrings.MyStrings.themeNames.theme5);
            DictionaryLanguages.Add("theme6", languageStrings.MyStrings.themeNames.theme6);
            DictionaryLanguages.Add("theme7", languageStrings.MyStrings.themeNames.theme7);
            DictionaryLanguages.Add("theme8", languageStrings.MyStrings.themeNames.theme8);
            DictionaryLanguages.Add("theme9", languageStrings.MyStrings.themeNames.theme9);
            DictionaryLanguages.Add("theme10", languageStrings.MyStrings.themeNames.theme10);
            DictionaryLanguages.Add("theme11", languageStrings.MyStrings.themeNames.theme11);
            // Once this line runs, the map holds one entry per Add above. Keys are case-sensitive,
            // so "Play" finds nothing while "play" does.
            DictionaryLanguages.Add("theme12", languageStrings.MyStrings.themeNames.theme12);
            


        }

        /// <summary>
        /// [Serializable] lets Unity's serializer, including JsonUtility, fill this class.
        /// SetDataLanguage reads only MyStrings; nothing in this class reads Language.
        /// </summary>
        [Serializable]
        public class LanguageStrings
        {
            public string Language;
            /// <summary>
            /// Must be non-null before SetDataLanguage, which reads its fields and nested groups
            /// directly.
            /// </summary>
            public StringKeys MyStrings;
        }

        /// <summary>
        /// One public string per translatable text. Field names are the lookup names for
        /// GetValueByVarName and, with one exception, the dictionary keys, so renaming a field
        /// changes what callers must pass.
        /// </summary>
        [Serializable]
        public class StringKeys
        {
            public string play;
            public string options;
            public string credits;
            public string mode;
            public string ranking;
            public string exit;

            public string headphones;
            public string settings;
            public string synchBtn;
            public string back;
            public string securityKeyBtn;
            public string fullscreen;
            public string musicOpt;
            public string language;
            /// <summary>
            /// Nested group, like creditsAllTitles and themeNames further down. SetDictionary adds
            /// its fields as top-level keys, and a null group makes SetDictionary throw.
            /// </summary>
            [SerializeField]
            public LanguagesKeys languages;
            public string usernameText;
            public string maxCharsUsername;
            public string accept;
            public string chooseColor;
            public string wrongUsername;
            public string synchFirstTitlePcKeyboard;
            public string synchFirstTitlePc2;
            public string synchFirstTitleMobile;
            public string synchScndTitlePcKeyboard;
            public string synchScndTitleMobile;
            public string synchFollowBeat;
            public string synchFinished;

            //In game UI
            // 1) Spawn Info UI

            public string score;
            public string scoreGameOver;

            public string highscore;
            public string highscoreGameOver;
            //PAUSE OVER
            public string pause;
            public string gameover;
            public string rank;
            public string player;
            public string level;
            public string scoreRanking;
            //CREDITS
            public string creditsTitle;
            public string creditsName;
            //RECOVER ACCOUNT
            public string recoverAccountBtn;
            public string typeHere;
            public string recoverDescription;
            public string wrongSecurityKey;

            public string internetErrGuest;
            public string guestIntroMsg;
            public string createUser;
            public string checkConnection;

            //OPTIONS PANEL
            public string resolution;
            public string audioOptions;
            public string twitterConnect;

            public string twitterPinTitle;
            public string wrongPinNumber;
            public string securityKeyShower;
            public string securityKeyDescr;
            public string unlinkTwitter;

            public string hold;
            public string release;
            public string danger;
            //TUTORIAL
            public string tutorial;

            public string skipWarning;
            public string exitMsg;
            public string networkErr;
            public string guestSecondaryMsg;
            public string networkCheckErr;

            public string sound;

            public string yes;
            public string no;

            public string savingTitle;
            public string savingThemeData;

            public string controls;
            public string mainAttack;
            public string dualAttack;
            public string pauseControl;
            public string applyControl;
            public string anyButton;
            public string resetControls;

            public string keyboardTitle;
            public string controllerTitle;

            public string cancel;
            public string up;
            public string down;
            public string left;
            public string right;
            public string next;
            public string rankingErr;
            public string successTweet;
            public string anyKey;

            public string tagFirst;
            public string tagScnd;
            public string tagThird;

            public string recapSpawned;
            public string recapDestroyed;
            public string recapGood;
            public string recapPerfect;
            public string recapChain;
            public string miss;
            public string locked;

            public string tweetFirstPartDefault;
            public string tweetScndPartDefault;
            public string tweetFirstPartPlus;
            public string tweetScndPartPlus;

            public string points;
            public string tweetLastPart;
            public string results;

            //SINGLE SPAWN
            public string delay;
            public string destroy;
            public string enemies;
            public string combinedEnemies;
            public string extendedEnemies;
            //ACTIONS KEYS
            public string tap;
            public string touchandhold;
            public string doubletap;

            public string mission;
            public string objective;

            public string guest;
            //CREDITS
            [SerializeField]
            public CreditsKeys creditsAllTitles;

            //--------------THEMES-------------
            [SerializeField]
            public ThemeKeys themeNames;

        }

        /// <summary>
        /// Display names of the selectable languages, one per field. Each is added to
        /// DictionaryLanguages under its own field name, for example english under "english".
        /// </summary>
        [Serializable]
        public class LanguagesKeys
        {
            public string english;
            public string spanish;
            public string french;
            public string german;
            public string italian;
            public string russian;
            public string chinese;
            public string japanese;
            public string korean;
            public string polish;
            public string portuguese;
        }

        /// <summary>
        /// Credits role titles, each added under its field name except usingTech, which goes in as
        /// "using".
        /// </summary>
        [Serializable]
        public class CreditsKeys
        {
            public string director;
            public string gamedesign;
            public string art;
            public string programming;
            public string main_programming;
            public string additional_programming;
            public string technicalart;
            public string music;
            public string audio;
            public string qa;
            public string localization;
            public string pr;
            public string port;
            public string usingTech;
            public string thanks1;
            public string thanks2;
            public string developed;
            public string powered;
        }

        /// <summary>
        /// Twelve theme names, theme1 to theme12, added under the same keys. A thirteenth theme
        /// needs a field here and an Add in SetDictionary.
        /// </summary>
        [Serializable]
        public class ThemeKeys
        {
            public string theme1;
            public string theme2;
            public string theme3;
            public string theme4;
            public string theme5;
            public string theme6;
            public string theme7;
            public string theme8;
            public string theme9;
            public string theme10;
            public string theme11;
            public string theme12;
        }

    }
}
