/*
 * Sends one player's score, star, mode, theme and reached song, plus the stored contents of two
 * local save files, to an update URL as query parameters. The result is reported through
 * EventDispatcher's POST success or error event. UpdatePlayer is the entry point and runs the
 * request as a coroutine on this component.
 */
using System.Collections;
using System.IO;
using Plugins.core;
using core.utilities;
using UnityEngine;

namespace Game.Database
{
    public class PlayersUpdater : MonoBehaviour
    {
        private PlayersLoader _playersLoader;

        private void Start()
        {
            _playersLoader = GetComponent<PlayersLoader>();
        }

        public void UpdatePlayer(string username, int highscore, string star, string modeDefault, int theme, int lastSong)
        {
            StartCoroutine(UpdateData(username, highscore, star, modeDefault, theme, lastSong));
        }

        private IEnumerator UpdateData(string username, int score, string star, string modeDefault, int theme, int lastSong)
        {
            // A null or empty name raises the POST error event at once and sends no request.
            if (username == "" || string.IsNullOrEmpty(username))
            {
                core.EventDispatcher.OnPOSTError();
                Debug.Log("No username set");
                yield break;
            }
            // Computed from username + score + the configured key and sent with them as hash;
            // changing these parts or their order changes the value sent.
            string hash = core.utilities.VarHelper.Md5Sum(username + score + core.configs.Saves.SecretKey);
            string saveContentAsString = GetLocalSaveContent(core.configs.Saves.SAVEDATA_FILE);
            string themesContentAsString = GetLocalSaveContent(core.configs.Saves.THEMES_FILE);
            var page = core.configs.Saves.Routes.UpdateScoreUrl
                       + "Username=" + WWW.EscapeURL(username)
                       + "&Score=" + score
                       + "&Star=" + WWW.EscapeURL(star)
                       + "&SaveData=" + WWW.EscapeURL(saveContentAsString)
                       + "&ThemeData=" + WWW.EscapeURL(themesContentAsString)
                       + "&hash=" + hash
                       + "&modeDefault=" + WWW.EscapeURL(modeDefault)
                       + "&theme=" + theme
                       + "&LevelReached=" + lastSong;

            WWW www = new WWW("https://" + page);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error trying to post player's data: " + www.error);
                core.EventDispatcher.OnPOSTError();
            }
            else
            {
                core.EventDispatcher.OnPOSTSuccess();
            }
        }

        /// <summary>
        /// Returns the file from the persistent path converted by ByteArrayToString, or "" when the
        /// file is missing, so the parameter is still sent, just empty.
        /// </summary>
        private static string GetLocalSaveContent(string file)
        {
            var path = Path.Combine(PlatformPath.GetPersistentPath(), file);

            if (!File.Exists(path))
            {
                return "";
            }
            return core.utilities.VarHelper.ByteArrayToString(File.ReadAllBytes(path));
        }
    }
}
