// Stands in for the game's score server: one player's row, as the routes store and answer it.
namespace ScoreServer
{
    /// <summary>
    /// A player known to the server: the Plus chart data, the twelve themes' scores and stars,
    /// the key that recovers the account and the uploaded save files (uppercase hex).
    /// </summary>
    public sealed class PlayerRecord
    {
        /// <summary>The name the player signed up with.</summary>
        public string Username { get; set; } = "";

        /// <summary>The best Plus mode score.</summary>
        public int Highscore { get; set; }

        /// <summary>The best score of each theme, themes 1-12 at indexes 0-11.</summary>
        public int[] ThemeScores { get; set; } = new int[ScoreRoutes.ThemesCount];

        /// <summary>The star of each theme, "true" or "false".</summary>
        public string[] ThemeStars { get; set; } = NewStars();

        /// <summary>The stars won with the best Plus mode score.</summary>
        public int PlusStars { get; set; }

        /// <summary>The level reached with the best Plus mode score.</summary>
        public int LevelReached { get; set; }

        /// <summary>The key given at sign-up; GetSecurityKey recovers the account with it.</summary>
        public string SecurityKey { get; set; } = "";

        /// <summary>The last uploaded savedata file, as hex.</summary>
        public string SaveData { get; set; } = "";

        /// <summary>The last uploaded themesdata file, as hex.</summary>
        public string ThemeData { get; set; } = "";

        private static string[] NewStars()
        {
            var stars = new string[ScoreRoutes.ThemesCount];
            for (var i = 0; i < stars.Length; i++)
            {
                stars[i] = "false";
            }
            return stars;
        }
    }
}
