/*
 * Looks up a security key on the server. When the first ';' field of the reply is "All ok", it
 * stores the next four fields as username, highscore, save data and theme data for the getters.
 * Callers call CheckIfKeyExists, wait for FinishedPetition to become true, and then read KeyExists
 * and the getters.
 */
using System.Collections;
using UnityEngine;

namespace Game.Database
{
    public class SecurityKeyChecker : MonoBehaviour
    {
        public bool FinishedPetition;
        public bool KeyExists;

        private string _usernamePlayer;
        private string _highscorePlayer;
        private string _saveDataPlayer;
        private string _themeDataPlayer;

        public void CheckIfKeyExists(string securityKey)
        {
            FinishedPetition = false;
            StartCoroutine(CheckKey(securityKey));
        }

        private IEnumerator CheckKey(string securityKey)
        {
            var route = (Application.platform == RuntimePlatform.WebGLPlayer ? core.configs.Saves.Routes.GetSecurityKey : core.configs.Saves.Routes.GetSecurityKey) + "SecurityKey=" + WWW.EscapeURL(securityKey);
            var www = new WWW(route);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error connecting to DB - " + www.error);
                core.EventDispatcher.OnGETError(www);
            }
            else
            {
                core.EventDispatcher.OnGETSuccess(www);
                var data = System.Text.Encoding.UTF8.GetString(www.bytes).Split(';');

                // A reply that starts with "All ok" must have at least five fields, or the
                // indexing below throws. On a failed request, KeyExists and the stored fields keep
                // their earlier values.
                KeyExists = data[0] == "All ok";
                if (KeyExists)
                {
                    _usernamePlayer = data[1];
                    _highscorePlayer = data[2];
                    _saveDataPlayer = data[3];
                    _themeDataPlayer = data[4];
                }
            }
            FinishedPetition = true;
        }

        public string GetUsername()
        {
            return _usernamePlayer;
        }

        /// <summary>
        /// Parses the stored text on every call, so it throws if no key has been found yet (the
        /// field is null) or if the field is not an integer.
        /// </summary>
        public int GetHighscore()
        {
            return int.Parse(_highscorePlayer);
        }

        public string GetSaveData()
        {
            return _saveDataPlayer;
        }

        public string GetThemeData()
        {
            return _themeDataPlayer;
        }
    }
}
