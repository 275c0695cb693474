// Stands in for the game's score server: the five .php routes and their plain-text replies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ScoreServer
{
    /// <summary>
    /// Answers the routes the game's clients call (PlayersChecker, PlayersInserter, PlayersUpdater,
    /// PlayersLoader, SecurityKeyChecker), all GETs with the values in the query string. Replies
    /// are fields joined by ';'. A refused write answers 200 with a reply starting "Error", as
    /// the clients expect; a malformed read answers 400.
    /// </summary>
    public sealed class ScoreRoutes
    {
        /// <summary>The number of themes, each with its own chart (LoadMode 1-12).</summary>
        public const int ThemesCount = 12;

        private readonly PlayerStore _store;
        private readonly string _secret;

        /// <summary>Routes over the store; the secret is the one the clients hash with.</summary>
        public ScoreRoutes(PlayerStore store, string secret)
        {
            _store = store;
            _secret = secret;
        }

        /// <summary>The status and reply for a request path and its raw query ("?a=1&amp;b=2").</summary>
        public (int Status, string Reply) Handle(string path, string rawQuery)
        {
            var query = ParseQuery(rawQuery);
            switch (path.TrimStart('/').ToLowerInvariant())
            {
                case "getusername.php":
                    return GetUsername(query);
                case "addnewplayer.php":
                    return (200, AddNewPlayer(query));
                case "updatescore.php":
                    return (200, UpdateScore(query));
                case "getscore.php":
                    return GetScore(query);
                case "getsecuritykey.php":
                    return (200, GetSecurityKey(query));
                default:
                    return (404, "Not found");
            }
        }

        //"Already Exists" and the player's 30 fields, as PlayersChecker reads them
        private (int, string) GetUsername(Dictionary<string, string> query)
        {
            if (!query.TryGetValue("Username", out var username) || username == "") return (400, "Error: no Username");

            var player = _store.FindByName(username);
            if (player == null) return (200, "Available");

            var fields = new List<string> { "Already Exists", player.Highscore.ToString() };
            fields.AddRange(player.ThemeScores.Select(s => s.ToString()));
            fields.Add(player.PlusStars.ToString());
            fields.AddRange(player.ThemeStars);
            fields.AddRange(new[] { player.LevelReached.ToString(), player.SecurityKey, player.SaveData, player.ThemeData });
            return (200, string.Join(";", fields));
        }

        //Signs a player up with the whole local save; answers the new security key
        private string AddNewPlayer(Dictionary<string, string> query)
        {
            var error = CheckSigned(query, out var username, out var score);
            if (error != null) return error;
            if (username.Contains(';')) return "Error: the username may not contain ';'";
            if (_store.FindByName(username) != null) return "Error: username already exists";

            var player = new PlayerRecord { Username = username, Highscore = score };
            for (var i = 0; i < ThemesCount; i++)
            {
                if (!TryInt(query, "ScoreTheme" + (i + 1), out player.ThemeScores[i])) return "Error: bad ScoreTheme" + (i + 1);
                player.ThemeStars[i] = Star(query.GetValueOrDefault("StarTheme" + (i + 1)));
            }
            if (!TryInt(query, "StarsPlus", out var starsPlus)) return "Error: bad StarsPlus";
            if (!TryInt(query, "LevelReached", out var levelReached)) return "Error: bad LevelReached";

            player.PlusStars = starsPlus;
            player.LevelReached = levelReached;
            player.SaveData = query.GetValueOrDefault("SaveData", "");
            player.ThemeData = query.GetValueOrDefault("ThemeData", "");
            _store.Add(player);
            return player.SecurityKey;
        }

        //A theme's chart (modeDefault=true, theme 1-12) or the Plus chart (false, Star = Plus stars);
        //the best score is kept, and the save files replaced by the uploaded ones
        private string UpdateScore(Dictionary<string, string> query)
        {
            var error = CheckSigned(query, out var username, out var score);
            if (error != null) return error;

            var player = _store.FindByName(username);
            if (player == null) return "Error: unknown username";
            if (!TryInt(query, "theme", out var theme)) return "Error: bad theme";
            var star = query.GetValueOrDefault("Star", "");

            if (query.GetValueOrDefault("modeDefault") == "true")
            {
                if (theme < 1 || theme > ThemesCount) return "Error: bad theme";
                player.ThemeScores[theme - 1] = Math.Max(player.ThemeScores[theme - 1], score);
                player.ThemeStars[theme - 1] = player.ThemeStars[theme - 1] == "true" ? "true" : Star(star);
            }
            else
            {
                if (!int.TryParse(star, out var plusStars)) return "Error: bad Star";
                if (!TryInt(query, "LevelReached", out var levelReached)) return "Error: bad LevelReached";
                if (score > player.Highscore)
                {
                    player.Highscore = score;
                    player.PlusStars = plusStars;
                    player.LevelReached = levelReached;
                }
            }

            player.SaveData = query.GetValueOrDefault("SaveData", player.SaveData);
            player.ThemeData = query.GetValueOrDefault("ThemeData", player.ThemeData);
            _store.Save();
            return "OK";
        }

        //A chart, best first (rank = position): "name;score;level;stars;" rows for the Plus chart
        //(LoadMode 0), "name;score;star;" rows for a theme's chart (LoadMode 1-12)
        private (int, string) GetScore(Dictionary<string, string> query)
        {
            if (!TryInt(query, "LoadMode", out var mode) || mode < 0 || mode > ThemesCount) return (400, "Error: bad LoadMode");

            var reply = new StringBuilder();
            if (mode == 0)
            {
                foreach (var p in _store.Players.OrderByDescending(p => p.Highscore))
                {
                    reply.Append(p.Username).Append(';').Append(p.Highscore).Append(';').Append(p.LevelReached).Append(';').Append(p.PlusStars).Append(';');
                }
            }
            else
            {
                foreach (var p in _store.Players.OrderByDescending(p => p.ThemeScores[mode - 1]))
                {
                    reply.Append(p.Username).Append(';').Append(p.ThemeScores[mode - 1]).Append(';').Append(p.ThemeStars[mode - 1]).Append(';');
                }
            }
            return (200, reply.ToString());
        }

        //"All ok" and the account the key recovers
        private string GetSecurityKey(Dictionary<string, string> query)
        {
            var player = _store.FindByKey(query.GetValueOrDefault("SecurityKey", "").Trim());
            if (player == null) return "Unknown key";
            return string.Join(";", "All ok", player.Username, player.Highscore.ToString(), player.SaveData, player.ThemeData);
        }

        //Checks Username, Score and hash = md5(Username + Score + secret), as the clients sign them
        private string CheckSigned(Dictionary<string, string> query, out string username, out int score)
        {
            score = 0;
            if (!query.TryGetValue("Username", out username) || username == "") return "Error: no Username";
            if (!query.TryGetValue("Score", out var scoreText) || !int.TryParse(scoreText, out score)) return "Error: bad Score";

            var expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(username + scoreText + _secret)));
            return string.Equals(query.GetValueOrDefault("hash"), expected, StringComparison.OrdinalIgnoreCase) ? null : "Error: bad hash";
        }

        private static bool TryInt(Dictionary<string, string> query, string name, out int value)
        {
            value = 0;
            return query.TryGetValue(name, out var text) && int.TryParse(text, out value);
        }

        private static string Star(string value)
        {
            return value == "true" ? "true" : "false";
        }

        //Form decoding ('+' is a space); leading '?'s are dropped, so "php??a=1" reads as "a=1"
        private static Dictionary<string, string> ParseQuery(string rawQuery)
        {
            var query = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var pair in (rawQuery ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                query[name] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
            }
            return query;
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
