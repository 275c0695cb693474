/*
 * Registers a new player on the server and stores the key that the server sends back. PostPlayer
 * starts the PostData coroutine, which first rejects an empty username. It then signs the request
 * with a digest of the username, the overall score and the configured key, adds the local save and
 * theme files, and sends every value as query parameters. When the reply's first field holds no
 * "Error", that field becomes the security key and is handed to PlayerManager and
 * PlayerSaveManager; each failure path raises the shared POST error event instead. Collaborators
 * are looked up in Start, so a post should come after Start has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Plugins.core;
using Player;
using UnityEngine;

namespace Game.Database
{
    public class PlayersInserter : MonoBehaviour {
        PlayersLoader _playersLoader;
        PlayerManager _playerManager;
        PlayerSaveManager _playerSaveManager;

        /// <summary>
        /// Holds the key from the last accepted post; null until a post succeeds.
        /// </summary>
        string _securityKey;

        /// <summary>
        /// The PlayersLoader must sit on the same GameObject; the two managers can be anywhere in
        /// the scene.
        /// </summary>
        void Start() 
        {
            _playersLoader = GetComponent<PlayersLoader>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
        }

        /// <summary>
        /// Both lists need at least 12 entries, one per theme in index order, because PostData
        /// reads indices 0 to 11.
        /// </summary>
        public void PostPlayer(string username, int highscorePlus, List<int> highscoresDefault, int starsPlus, List<string> starsDefault, int reachedSong)
        {
            StartCoroutine(PostData(username, highscorePlus, highscoresDefault, starsPlus, starsDefault, reachedSong));
        }

        IEnumerator PostData(string username, int scorePlus, IReadOnlyList<int> scoresDefault, int starsPlus, IReadOnlyList<string> starsDefault, int reachedSong)
        {
            // Fails before any network work, still raising the POST error event so listeners are
            // told of the failure.
            if (username == "" || String.IsNullOrEmpty(username)) {
                core.EventDispatcher.OnPOSTError();
                Debug.Log("No username set");
                yield break;
            }

            // The digest covers only the username, the overall score and the configured key, not
            // the per-theme values; e.g. username p1 with score 500 hashes "p1500" followed by the
            // key.
            string hash = core.utilities.VarHelper.Md5Sum(username + scorePlus + core.configs.Saves.SecretKey);
            // A missing file becomes an empty string, so a player with no local saves still posts,
            // with empty SaveData and ThemeData.
            var saveRead = GetLocalSaveContent(core.configs.Saves.SAVEDATA_FILE);
            var themeRead = GetLocalSaveContent(core.configs.Saves.THEMES_FILE);

            // Text values (username, star values, save and theme data) are URL-escaped; the
            // integer scores and level are appended as they are.
            string url = core.configs.Saves.Routes.AddNewPlayerUrl + "Username=" + WWW.EscapeURL(username) + "&Score=" + scorePlus +

                                     "&ScoreTheme1=" + scoresDefault[0] + "&ScoreTheme2=" + scoresDefault[1] +
                                     "&ScoreTheme3=" + scoresDefault[2] + "&ScoreTheme4=" + scoresDefault[3] +
                                     "&ScoreTheme5=" + scoresDefault[4] + "&ScoreTheme6=" + scoresDefault[5] +
                                     "&ScoreTheme7=" + scoresDefault[6] + "&ScoreTheme8=" + scoresDefault[7] +
                                     "&ScoreTheme9=" + scoresDefault[8] + "&ScoreTheme10=" + scoresDefault[9] +
                                     "&ScoreTheme11=" + scoresDefault[10] + "&ScoreTheme12=" + scoresDefault[11] +

                                     "&StarsPlus=" + starsPlus +

                                     "&StarTheme1=" + WWW.EscapeURL(starsDefault[0]) + "&StarTheme2=" + WWW.EscapeURL(starsDefault[1]) +
                                     "&StarTheme3=" + WWW.EscapeURL(starsDefault[2]) + "&StarTheme4=" + WWW.EscapeURL(starsDefault[3]) +
                                     "&StarTheme5=" + WWW.EscapeURL(starsDefault[4]) + "&StarTheme6=" + WWW.EscapeURL(starsDefault[5]) +
                                     "&StarTheme7=" + WWW.EscapeURL(starsDefault[6]) + "&StarTheme8=" + WWW.EscapeURL(starsDefault[7]) +
                                     "&StarTheme9=" + WWW.EscapeURL(starsDefault[8]) + "&StarTheme10=" + WWW.EscapeURL(starsDefault[9]) +
                                     "&StarTheme11=" + WWW.EscapeURL(starsDefault[10]) + "&StarTheme12=" + WWW.EscapeURL(starsDefault[11]) +

                                     "&LevelReached=" + reachedSong + "&SaveData=" + WWW.EscapeURL(saveRead) +
                                     "&ThemeData=" + WWW.EscapeURL(themeRead) + "&hash=" + hash;
            // The request goes over HTTPS because the scheme is prepended to the configured route
            // here.
            WWW postData = new WWW("https://" + url);

            while (!postData.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(postData.error))
            {
                Debug.Log("Error trying to post player's data: " + postData.error);
                core.EventDispatcher.OnPOSTError();
            }
            else
            {
                Debug.Log("Success posting new user ");
                // The reply is split on ';' and only its first field is used.
                string[] data = Encoding.UTF8.GetString(postData.bytes).Split(';');

                // A reply starting "Error" is a refused post: the player was not stored.
                if (data[0] != null && !data[0].Contains("Error")) 
                {
                    core.EventDispatcher.OnPOSTSuccess();
                    // The key is cached here, then set on PlayerManager and saved through
                    // PlayerSaveManager; both managers come from Start.
                    _securityKey = data[0];
                    _playerManager.SetSecurityKey(_securityKey);
                    _playerSaveManager.SaveSecurityKey(_securityKey);
                }
                else
                {
                    Debug.Log("Error on recieving info on post");
                    core.EventDispatcher.OnPOSTError();
                }
            }
        }

        /// <summary>
        /// Reads the named file under the persistent path and converts its bytes with
        /// ByteArrayToString, or returns an empty string when the file does not exist.
        /// </summary>
        static string GetLocalSaveContent(string file)
        {
            var path = Path.Combine(PlatformPath.GetPersistentPath(), file);
            if (!File.Exists(path))
            {
                return "";
            }
            return core.utilities.VarHelper.ByteArrayToString(File.ReadAllBytes(path));
        }

        #region Getters
        public string GetSecurityKey()
        {
            return _securityKey;
        }
        #endregion
    }
}
