/*
 * Ranking and score-upload tests drive the game through GameRun against one score server that
 * xUnit shares across the class, while each test gets its own ScoreHost pointed at that server's
 * port. Players are signed up through the game's username box. PlayThemeOne then hands a run's end
 * to the game by setting the mode, theme and score before asking PlayerSaveManager to check the
 * scores. The server is read back over plain HTTP through GetScore and GetPlayer, and AddPlayer
 * posts rows directly. Screens are checked through the "LabelUsername: " lines of the screen dump,
 * or through LeaderboardEntry and ServerLeaderboard objects looked up by username or Id.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using core.configs;
using core.utilities;
using Game.Leaderboards;
using Player;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The online ranking from the menu and a run's scores uploaded to the score server, against
    /// the score-server stand-in; the players on the server are signed up through the game.
    /// </summary>
    public class RankingTests : IClassFixture<ScoreServerFixture>, IDisposable
    {
        private readonly ScoreServerFixture _server;
        /// <summary>
        /// Created per test instance; At switches it to the fixture's port and Offline takes it
        /// away, so a test can cut the connection without touching the shared server.
        /// </summary>
        private readonly ScoreHost _host = new ScoreHost();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts connected even if the
        /// previous one called Offline.
        /// </summary>
        public RankingTests(ScoreServerFixture server)
        {
            _server = server;
            _host.At(_server.Port);
        }

        /// <summary>
        /// Runs after each test, releasing this test's host before the next instance makes its own.
        /// </summary>
        public void Dispose()
        {
            _host.Dispose();
        }

        #region Ranking

        [Fact]
        public void TheRankingShowsTheChartBestFirstWithThePlayerHighlighted()
        {
            // Each of these players plays in a separate run first, so chart 1 ends up holding
            // 900300, 900200 and 900100, and the player's 900200 lands at rank 2.
            SignUpAndPlay("J17Top", 900300);
            SignUpAndPlay("J17Low", 900100);

            using var run = new GameRun();
            SignUp(run, "J17Me");
            PlayThemeOne(run, 900200);

            var ranking = run.Play("click RankingBtn", "wait 2", "screen");

            Assert.Contains("Loaded scene Ranking", ranking);
            var rows = Usernames(ranking);
            Assert.Equal(new[] { "J17Top", "J17Me", "J17Low" }, rows.Take(3));
            // Chart 1 is the chart that PlayThemeOne fills: default mode with LevelOn 0 lands
            // there, and GetScore(1) reads the same chart from the server.
            var header = Chart(1);
            Assert.Equal("2", header.CurrentPlayerRank.text);
            Assert.Equal(TextUtils.GetScoreNoFormat("900200"), header.CurrentPlayerHighscore.text);
            var playerRow = Row("J17Me");
            // Only the player's own row takes player colour 1, both as its text colour and as the
            // glow colour of its font material.
            Assert.Equal(Colors.GetPlayersColor(1), playerRow.LabelUsername.color);
            Assert.NotEqual(Colors.GetPlayersColor(1), Row("J17Top").LabelUsername.color);
            Assert.Equal(Colors.GetPlayersColor(1), playerRow.LabelUsername.fontSharedMaterial.GetColor(ShaderUtilities.ID_GlowColor));

            // Snap to user scrolls the chart's list so the player's row comes up.
            var list = (RectTransform)playerRow.transform.parent;
            // Captured before the click so the test can show that the snap actually moved the
            // list.
            var before = list.anchoredPosition;
            run.Play("click SnapToUserBtn", "wait 0.5");
            Assert.NotEqual(before, list.anchoredPosition);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void TheRankingFromAFinishedSongOpensOnTheChartOfTheThemePlayed()
        {
            using var run = new GameRun();
            SignUp(run, "J17Next");
            // Saves twelve 1s as the unlocked themes, which lets this run start theme 10.
            UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().SaveUnlockedThemes("111111111111");
            var gameManager = run.StartTheme(10, true);
            run.WaitUntil(() => gameManager.OnFinishedSong, 20);

            var ranking = run.Play("wait 5", "click RankingFinishedSongButton", "wait 3", "screen");

            // The pages are offset by one because page 0 holds the Mode Plus chart: theme 10 opens
            // on page 11, and swiping left moves to page 12.
            Assert.Equal(11, UnityEngine.Object.FindObjectOfType<ScrollSnapRect>().CurrentPage);
            Assert.Contains("J17Next", Usernames(ranking));
            run.Play("swipe left", "wait 2");
            Assert.Equal(12, UnityEngine.Object.FindObjectOfType<ScrollSnapRect>().CurrentPage);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void WithoutAConnectionTheRankingButtonShowsThePopupAndStays()
        {
            using var run = new GameRun();
            SignUp(run, "J17Offline");

            // Cut after sign-up, so only the ranking request meets the missing connection.
            _host.Offline();
            run.Play("click RankingBtn", "wait 1");

            Assert.Equal("Check your internet connection", GameObject.Find("PopupMsg").GetComponent<TextMeshProUGUI>().text);
            Assert.DoesNotContain("Loaded scene Ranking", run.Output);
        }

        [Fact]
        public void AGuestIsSentToSignUpInsteadOfToTheRanking()
        {
            // The run starts offline and the player picks the guest button; reconnecting before
            // the click shows the username box comes from guest status, not from a lost
            // connection.
            _host.Offline();
            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("click GuestBtn", "wait 1");

            _host.At(_server.Port);
            var box = run.Play("click RankingBtn", "wait 1", "screen");

            Assert.Contains("UsernameTitle: ENTER YOUR USERNAME", box);
            Assert.DoesNotContain("Loaded scene Ranking", run.Output);
        }

        /// <summary>
        /// Fifty-five players score 1 to 55, so the top fifty run from P50_55 down to P50_6.
        /// P50Me's run is in default mode, so it has no Mode Plus score and appears only in the
        /// header.
        /// </summary>
        [Fact]
        public void TheModePlusChartShowsAtMostFiftyRowsAndNoneWithoutScore()
        {
            // Mode Plus scores need a Plus run; the rows are posted as the game posts a player.
            for (var i = 1; i <= 55; i++)
            {
                AddPlayer("P50_" + i, i);
            }

            using var run = new GameRun();
            SignUp(run, "P50Me");
            PlayThemeOne(run, 10);

            run.Play("click RankingBtn", "wait 2", "swipe right", "wait 1");

            // Filtered to ContentPanel0, the Mode Plus list, because the other charts' entries are
            // loaded at the same time.
            var rows = UnityEngine.Object.FindObjectsOfType<LeaderboardEntry>().Where(e => e.transform.parent.name == "ContentPanel0").ToList();
            Assert.Equal(50, rows.Count);
            Assert.Equal("P50_55", rows.Single(r => r.Rank == 1).Username);
            Assert.DoesNotContain(rows, r => r.Username == "P50Me");
            Assert.Equal("P50Me", Chart(0).CurrentPlayerUsername.text);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void TheModePlusChartsHeaderShowsThePlayersLevelAndStars()
        {
            using var run = new GameRun();
            SignUp(run, "P23Plus");
            // The player's Mode Plus run as posted: 1 point, theme 3 reached with 2 stars.
            AddPlayer("P23Plus", 1, 2, 3);

            run.Play("click RankingBtn", "wait 2", "swipe right", "wait 1");

            // The header's level and stars show AddPlayer's levelReached 3 and starsPlus 2.
            Assert.Equal("3", Chart(0).CurrentPlayerLevel.text);
            Assert.Equal("2", Chart(0).CurrentPlayerPlusStars.text);
        }

        #endregion

        #region Score upload

        [Fact]
        public void APostOfANameTakenMeanwhileIsAnErrorNotASuccess()
        {
            using var run = new GameRun();
            SignUp(run, "J18Meanwhile");
            // Another device posts the same name first.
            AddPlayer("J18Meanwhile", 5);
            // The handler is taken off the static event in the finally block, so it cannot keep
            // counting during later tests.
            var errors = 0;
            core.EventDispatcher.POSTError countError = () => errors++;
            core.EventDispatcher.POSTErrorEvent += countError;
            try
            {
                PlayThemeOne(run, 100);
            }
            finally
            {
                core.EventDispatcher.POSTErrorEvent -= countError;
            }

            // One error and no stored key show that the post of the taken name was treated as a
            // failure.
            Assert.Equal(1, errors);
            Assert.True(string.IsNullOrEmpty(UnityEngine.Object.FindObjectOfType<PlayerManager>().SecurityKey));
        }

        [Fact]
        public void APlayedRunPostsTheNewPlayerKeepsTheKeyAndTheRankingShowsIt()
        {
            SignUpAndPlay("J18Top", 900000);
            string dataPath, key;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                SignUp(run, "J18New");

                // Theme 0 played to its end by the debug autoplay: its end hands the scores over,
                // with the 20,000 points of the finish line the metronome broke.
                run.StartTheme(0, true);
                // Up to 40 seconds for autoplay to finish the theme and for the game to log the
                // new player's post.
                run.WaitUntil(() => run.Output.Contains("Success posting new user"), 40);

                // The chart is a semicolon-separated list with each score right after its
                // username, as in "J18Again;2500;", so the field after "J18New" is parsed as the
                // score.
                var row = GetScore(1).Split(';').ToList();
                var score = int.Parse(row[row.IndexOf("J18New") + 1]);
                Assert.True(score > 20000, score.ToString());
                key = UnityEngine.Object.FindObjectOfType<PlayerManager>().SecurityKey;
                Assert.False(string.IsNullOrEmpty(key));
                Assert.Contains(key, GetPlayer("J18New"));

                // The pause opens again once the next theme has started.
                run.WaitUntil(() => run.Output.Contains("Starting song 1"), 5);
                // Pause, exit to the menu, then open the ranking, all in one run.
                var ranking = run.Play("click PauseButton", "wait 1", "click ExitButton", "wait 3", "click RankingBtn", "wait 2", "screen");
                var rows = Usernames(ranking).ToList();
                Assert.Contains("J18Top", rows);
                Assert.True(rows.IndexOf("J18Top") < rows.IndexOf("J18New"));
                // The header rank is the row's one-based position, e.g. the third row shows "3".
                Assert.Equal((rows.IndexOf("J18New") + 1).ToString(), Chart(1).CurrentPlayerRank.text);
            }

            // The key is kept for the next start.
            using (var next = new GameRun(dataPath))
            {
                // Started on the same data path as the previous run; a single tap is enough here,
                // where ToUsernameBox needs two on a first start.
                next.Play("wait 0.5", "tap", "wait 1");
                Assert.Equal(key, UnityEngine.Object.FindObjectOfType<PlayerManager>().SecurityKey);
            }
        }

        [Fact]
        public void ASecondRunUpdatesThePlayersRowRatherThanAddingOne()
        {
            using var run = new GameRun();
            SignUp(run, "J18Again");
            PlayThemeOne(run, 1000);

            PlayThemeOne(run, 2500);
            var ranking = run.Play("click RankingBtn", "wait 2", "screen");

            var chart = GetScore(1);
            Assert.Contains("J18Again;2500;", chart);
            // The username appears as a field exactly once, so the second run updated the existing
            // row rather than adding a new one.
            Assert.Single(chart.Split(';'), field => field == "J18Again");
            Assert.Single(Usernames(ranking), name => name == "J18Again");
            Assert.Equal(TextUtils.GetScoreNoFormat("2500"), Row("J18Again").LabelHighscore.text);
        }

        #endregion

        #region Helpers

        //Skips the logo and the notice of a first start
        private static void ToUsernameBox(GameRun run)
        {
            // The first tap passes the logo and the second the first-start notice, leaving the
            // username box on screen.
            run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1");
        }

        private static void SignUp(GameRun run, string username)
        {
            ToUsernameBox(run);
            run.Play("type " + username, "click AcceptBtn", "wait 1");
        }

        //The end of a run of the first theme as the game hands it over: the mode and theme
        //being played, the run's score, then the game-over check of the scores
        private static void PlayThemeOne(GameRun run, int score)
        {
            // The mode and LevelOn are set first, then the score, so CheckGameOverScores judges
            // the run as theme 0 in default mode. The half-second wait lets the post go out, and
            // setting the mode back to not playing lets the test call this again for a second run.
            UnityEngine.Object.FindObjectOfType<GameManager>().SetModeDefault();
            PlayerPrefs.SetInt("LevelOn", 0);
            UnityEngine.Object.FindObjectOfType<PlayerManager>().Score = score;
            UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().CheckGameOverScores();
            run.Play("wait 0.5");
            UnityEngine.Object.FindObjectOfType<GameManager>().SetModeNotPlaying();
        }

        private static void SignUpAndPlay(string username, int score)
        {
            using var run = new GameRun();
            SignUp(run, username);
            PlayThemeOne(run, score);
        }

        //A player posted as PlayersInserter posts one, with a Mode Plus highscore
        private string AddPlayer(string username, int highscore, int starsPlus = 0, int levelReached = 1)
        {
            // Adds one pair per theme, e.g. i = 1 gives "&ScoreTheme1=0&StarTheme1=false", twelve
            // pairs in all.
            var themes = string.Concat(Enumerable.Range(1, 12).Select(i => $"&ScoreTheme{i}=0&StarTheme{i}=false"));
            // The hash covers the username, the highscore and the secret key joined as strings,
            // e.g. "P50_3" + "3" + key.
            var hash = VarHelper.Md5Sum(username + highscore + Saves.SecretKey);
            return Get($"AddNewPlayer.php?Username={username}&Score={highscore}{themes}&StarsPlus={starsPlus}&LevelReached={levelReached}&SaveData=&ThemeData=&hash={hash}");
        }

        private string GetScore(int chart)
        {
            return Get("GetScore.php?LoadMode=" + chart);
        }

        private string GetPlayer(string username)
        {
            return Get("GetUsername.php?Username=" + username);
        }

        private string Get(string route)
        {
            using var client = new HttpClient();
            // Blocks on Result, so the test reads the reply before it goes on.
            return client.GetStringAsync($"http://127.0.0.1:{_server.Port}/{route}").Result;
        }

        //The names of the chart rows on the screen, top to bottom
        private static string[] Usernames(string screen)
        {
            // Lines are trimmed and the prefix is stripped, so "  LabelUsername: J17Top" becomes
            // "J17Top", in screen order.
            return screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("LabelUsername: "))
                .Select(l => l.Substring("LabelUsername: ".Length)).ToArray();
        }

        private static LeaderboardEntry Row(string username)
        {
            // Single throws if the username has no row or more than one, which also makes it a
            // check against duplicate rows.
            return UnityEngine.Object.FindObjectsOfType<LeaderboardEntry>().Single(e => e.Username == username);
        }

        private static ServerLeaderboard Chart(int id)
        {
            return UnityEngine.Object.FindObjectsOfType<ServerLeaderboard>().Single(l => l.Id == id);
        }

        #endregion
    }
}
