using TMPro;
using UnityEngine;

namespace core.utilities
{
    public static class TextUtils
    {
        /// <summary>
        /// Gives the text its own copy of its current font material, so a change to it stays on
        /// this text, and destroys the copy the caller made the time before; returns the new copy
        /// for the caller to keep.
        /// </summary>
        public static Material CopyFontMaterial(TMP_Text text, Material previousCopy)
        {
            var copy = Object.Instantiate(text.fontSharedMaterial);
            text.fontSharedMaterial = copy;
            if (previousCopy != null) Object.Destroy(previousCopy);
            return copy;
        }

        public static void CleanGameobjectName(GameObject gameobjToClean, string strToRemove)
        {
            // Removes every occurrence anywhere in the name, not just a suffix.
            gameobjToClean.name = gameobjToClean.name.Replace(strToRemove, "");
        }
        
        public static void NameGameObjectCustom(GameObject gameobjToClean, string strToReplace)
        {
            gameobjToClean.name = strToReplace;
        }
        
        public static void NameEnemyGameObjectQuarter(GameObject gameobjToName, string quarter)
        {
            // -------->
            // Just to avoid issues while renaming the object
            // (mainly regarding the clone suffix).
            // -------->
            CleanGameobjectName(gameobjToName, "(Clone)");
            // Example: "Enemy(Clone)" with quarter "Q2" becomes "EnemyQ2".
            gameobjToName.name += quarter;
        }

        public static string GetScoreText(string score)
        {
            // Throws KeyNotFoundException if the current language lacks this key.
            var result = LocalizationManager.DictionaryLanguages["scoreGameOver"];
            // int.Parse runs before the "0" check, so non-integer or out-of-range text throws even
            // though "0" itself is left unformatted.
            var value = int.Parse(score);
            
            if (score != "0")
            {
                // n0 groups thousands with the current culture's separator and no decimals, for
                // example 1234567 becomes "1,234,567" under en-US.
                score = $"{value:n0}";
            }
            
            result += score;

            return result;
        }
        
        public static string GetHighScoreText(string highscore)
        {
            var result = LocalizationManager.DictionaryLanguages["highscoreGameOver"];
            var value = int.Parse(highscore);
            
            if (highscore != "0")
            {
                highscore = $"{value:n0}";
            }
            
            result += highscore;

            return result;
        }
        
        /// <summary>
        /// Same formatting as GetScoreText, without the localized prefix.
        /// </summary>
        public static string GetScoreNoFormat(string highscore)
        {
            var value = int.Parse(highscore);
            
            if (highscore != "0")
            {
                highscore = $"{value:n0}";
            }

            return highscore;
        }

        public static string GetDelayText(string delay)
        {
            return delay;
        }
    }
}
