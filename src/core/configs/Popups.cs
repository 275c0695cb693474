/*
 * Popup messages are read from LocalizationManager.DictionaryLanguages by key when Texts is
 * initialized, no later than first access. Each string is captured once, so a later language
 * switch does not update it.
 */
using UnityEngine;

namespace core.configs
{
    public class Popups
    {
        public class Texts
        {
            //Popup on online client problems
            public static readonly string ErrNoConnection = LocalizationManager.DictionaryLanguages["checkConnection"];
            public static readonly string ErrWrongPin = LocalizationManager.DictionaryLanguages["wrongPinNumber"];
            public static readonly string ErrRanking = LocalizationManager.DictionaryLanguages["rankingErr"];
            public static readonly string TweetSent = LocalizationManager.DictionaryLanguages["successTweet"];
        }
    }
}
