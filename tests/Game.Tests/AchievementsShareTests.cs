/*
 * Checks achievement counters in PlayerPrefs, the Twitter PIN link and share flow, and the Ranking
 * scene's Steam tabs. Most tests boot a fresh GameRun from scene 0, step it with input-script
 * commands, and then assert on the printed output, on scene objects and on PlayerPrefs. Two tests
 * call AchievementsManager directly instead. The constructor points the ScoreHost at the class
 * fixture's port, and the host is disposed after each test. SignUp and FinishGame bring a run to
 * the signed-in menu or to the finished-game screen first. Tests never run in parallel, because
 * the assembly disables parallelization.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using core.utilities;
using Menus;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Achievements kept in PlayerPrefs at their thresholds, the Twitter link of the options window
    /// and the Steam leaderboard tabs of the Ranking scene (with no Steam running), played from scene 0 against the score-server stand-in.
    /// </summary>
    public class AchievementsShareTests : IClassFixture<ScoreServerFixture>, IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own host and
        /// disposes it in Dispose.
        /// </summary>
        private readonly ScoreHost _host = new ScoreHost();

        /// <summary>
        /// Every test of the class shares the fixture, so only its port is taken here, before any
        /// test constructs its GameRun.
        /// </summary>
        public AchievementsShareTests(ScoreServerFixture server)
        {
            _host.At(server.Port);
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        #region Achievements

        [Fact]
        public void EnteringTheRankingEarnsJustTheWayYouAreOnce()
        {
            using var run = new GameRun();
            SignUp(run, "J23Ach");

            // Ranking is entered twice, with a return to the menu between, so a second grant of
            // the achievement would show.
            run.Play("click RankingBtn", "wait 2", "click BackBtn", "wait 2", "click RankingBtn", "wait 2");

            // Splitting on the log line gives one more piece than there are matches, so three
            // pieces mean the scene loaded exactly twice.
            Assert.Equal(2, run.Output.Split("Loaded scene Ranking").Length - 1);
            Assert.Equal(1, PlayerPrefs.GetInt("JustTheWayYouAre"));
            // In these tests AllAchievements rises by one for each achievement earned, so it
            // staying at 1 shows the second visit added nothing.
            Assert.Equal(1, PlayerPrefs.GetInt("AllAchievements"));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void AKillTierCountsOnceOnTheKillThatCrossesIt()
        {
            using var run = new GameRun();
            // Three calls take the counter 97→98→99→100. AllAchievements is still 0 after the
            // first call, turns to 1 on the second, and stays 1 on the third.
            PlayerPrefs.SetInt("DestroyEnemies", 97);

            AchievementsManager.AddEnemyKills();
            Assert.Equal(0, PlayerPrefs.GetInt("AllAchievements"));
            AchievementsManager.AddEnemyKills();
            Assert.Equal(1, PlayerPrefs.GetInt("AllAchievements"));
            AchievementsManager.AddEnemyKills();

            // The kill counter keeps rising past the tier, and only the achievement count is held
            // at one.
            Assert.Equal(100, PlayerPrefs.GetInt("DestroyEnemies"));
            Assert.Equal(1, PlayerPrefs.GetInt("AllAchievements"));
        }

        [Fact]
        public void CloserCountsOnceWhicheverThemesReachFivePlays()
        {
            using var run = new GameRun();
            // Both counters sit one play short of five. The first call earns the achievement, and
            // the second call takes HighTidePlays to 5 but adds nothing more.
            PlayerPrefs.SetInt("AdriftPlays", 4);
            PlayerPrefs.SetInt("HighTidePlays", 4);

            AchievementsManager.AddThemePlays(0);
            Assert.Equal(1, PlayerPrefs.GetInt("AllAchievements"));
            AchievementsManager.AddThemePlays(1);

            Assert.Equal(5, PlayerPrefs.GetInt("HighTidePlays"));
            Assert.Equal(1, PlayerPrefs.GetInt("AllAchievements"));
        }

        #endregion

        #region Share

        [Fact]
        public void TheOptionsLinkTwitterWithAPinAndStayLinkedOnTheNextStart()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                SignUp(run, "J24Link");

                // Opening the link prints an OpenURL line for the authorize page with a request
                // token. The run then types the PIN as if it had been read from that page.
                var linking = run.Play("click OptionsBtn", "wait 1", "click TwitterBtn", "wait 1");
                Assert.Contains("OpenURL https://api.twitter.com/oauth/authorize?oauth_token=", linking);
                // A seven-digit PIN completes the link, and the button text then names the account
                // the service returned for it.
                var linked = run.Play("type 7654321", "click PinAcceptBtn", "wait 2", "screen");

                Assert.Contains("TwitterBtnTxt: UNLINK TWITTER: @user7654321", linked);
                // Find returns null when the popup is not active in the scene, so the null case
                // counts as hidden.
                Assert.False(GameObject.Find("PinPopup")?.activeInHierarchy ?? false);
                Assert.Equal(1, PlayerPrefs.GetInt("twitterAuthorized"));
                Assert.DoesNotContain("Error:", run.Output);
            }

            // A new run on the same data folder restarts with the saved state. One tap is enough
            // because the first-start notice was already seen.
            using var next = new GameRun(dataPath);
            var options = next.Play("wait 0.5", "tap", "wait 1", "click OptionsBtn", "wait 1", "screen");

            Assert.Contains("TwitterBtnTxt: UNLINK TWITTER: @user7654321", options);
            // Non-empty tokens after the restart show that the link was kept rather than made
            // again.
            Assert.NotEqual("", PlayerPrefs.GetString("oauthToken"));
            Assert.NotEqual("", PlayerPrefs.GetString("oauthTokenSecret"));
        }

        [Fact]
        public void AFinishedGamesShareLinksByPinPostsTheRunWithItsCaptureAndDeletesIt()
        {
            using var run = new GameRun();
            FinishGame(run);
            // The capture path is read before sharing, because the share is expected to delete
            // that file.
            var capture = UnityEngine.Object.FindObjectOfType<GameManager>().LastCapturedImage;
            Assert.True(File.Exists(capture));
            var score = UnityEngine.Object.FindObjectOfType<PlayerManager>().Score;

            // With no link yet, the share button starts the PIN flow first, and the post goes out
            // once the PIN is accepted.
            run.Play("click FirstShareButton", "wait 1", "type 7654321", "click PinAcceptBtn", "wait 2");

            // twitter.json in the run's data folder is read as the record of what was posted.
            // Single fails unless exactly one status is there.
            var store = JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "twitter.json")));
            var status = store["statuses"].AsObject().Single().Value;
            Assert.Equal("I scored " + score + " in the theme Eternal Beat. Can you beat it?", (string)status["text"]);
            Assert.Equal("user7654321", (string)status["screen_name"]);
            // The status's first media id must name an entry in the media map, which ties the post
            // to the uploaded image.
            Assert.NotNull(store["media"][(string)status["media_ids"][0]]);
            Assert.Equal(1, PlayerPrefs.GetInt("twitterAuthorized"));
            Assert.Equal(1, PlayerPrefs.GetInt("ThatsWhatFriendsAreFor"));
            Assert.False(File.Exists(capture));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void AShareTheServiceRefusesHidesTheLoadingTellsThePlayerAndCanBeTriedAgain()
        {
            using var run = new GameRun();
            FinishGame(run);
            // A link whose tokens the service no longer takes.
            PlayerPrefs.SetInt("twitterAuthorized", 1);
            PlayerPrefs.SetString("twitterPlayerPin", "7654321");
            PlayerPrefs.SetString("oauthToken", "revoked");
            PlayerPrefs.SetString("oauthTokenSecret", "revoked");

            // Two rounds show that a refused share leaves the button usable. Each round must show
            // the no-connection text and a fully transparent black overlay, then waits 4 s before
            // pressing again.
            for (var attempt = 0; attempt < 2; attempt++)
            {
                var shared = run.Play("click FirstShareButton", "wait 2", "screen");

                Assert.Contains(core.configs.Popups.Texts.ErrNoConnection, shared);
                // The third argument is decimal precision, so alpha must round to 0 at two places.
                Assert.Equal(0f, GameObject.Find("LoadingBlack").GetComponent<Image>().color.a, 2);
                run.Play("wait 4");
            }
        }

        [Fact]
        public void AShortPinIsRefusedAndLinksNothing()
        {
            using var run = new GameRun();
            SignUp(run, "J24Short");
            run.Play("click OptionsBtn", "wait 1", "click TwitterBtn", "wait 1");

            // A three-digit PIN is refused. The pin error text becomes fully opaque and
            // twitterAuthorized stays 0.
            run.Play("type 123", "click PinAcceptBtn", "wait 1");

            Assert.Equal(1f, GameObject.Find("ErrorMsgPin").GetComponent<TextMeshProUGUI>().alpha, 2);
            Assert.Equal(0, PlayerPrefs.GetInt("twitterAuthorized"));
        }

        [Fact]
        public void UnlinkingInTheOptionsClearsTheAccountAndTheLoadingOverlay()
        {
            using var run = new GameRun();
            SignUp(run, "J24Unlink");
            // The test links first with another seven-digit PIN, so that the second press of the
            // same button unlinks.
            run.Play("click OptionsBtn", "wait 1", "click TwitterBtn", "wait 1", "type 1112223", "click PinAcceptBtn", "wait 2");

            var unlinked = run.Play("click TwitterBtn", "wait 1", "screen");

            Assert.Contains("TwitterBtnTxt: CONNECT TWITTER", unlinked);
            Assert.Equal(0, PlayerPrefs.GetInt("twitterAuthorized"));
            Assert.Equal(0f, GameObject.Find("LoadingBlack").GetComponent<Image>().color.a, 2);
        }

        [Fact]
        public void TheGameOverShareShowsTheSheetWithTheScoreAndItsRankingOpensTheNextThemesChart()
        {
            using var run = new GameRun();
            SignUp(run, "J24Sheet");
            // StartTheme's defaults play theme 0 in Default mode with no autoplay, so the run ends
            // with no hits and the score text for "0".
            var gameManager = run.StartTheme();
            run.WaitUntil(() => gameManager.GameHasEnded, 60);
            run.Play("wait 4");

            // The share sheet is only logged, so its text, its attachment and its closing are all
            // read from the output.
            var shared = run.Play("click ShareButton");
            Assert.Contains("text: My run on the radar: " + TextUtils.GetScoreText("0"), shared);
            Assert.Contains("Share sheet attachment: screenshot", shared);
            Assert.Contains("Finished sharing - CLOSED", shared);

            // Theme 0 played in the default mode: the ranking opens on chart 1.
            Assert.Contains("Loaded scene Ranking", run.Play("click RankingButton", "wait 3"));
            // The page the scroll rect snapped to is the chart the ranking opened on.
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<ScrollSnapRect>().CurrentPage);
            Assert.DoesNotContain("Error:", run.Output);
        }

        #endregion

        #region Steam leaderboard tabs

        [Fact]
        public void ATabOfTheSteamBoardLogsTheFailureWithNoSteamRunning()
        {
            using var run = new GameRun();
            SignUp(run, "J25Steam");
            run.Play("click RankingBtn", "wait 2");

            var fetched = run.Play("click FriendsTab", "wait 0.5");

            // The fetch failure is only logged, and the log line is matched exactly as printed.
            Assert.Contains("Failed fecthing data: SteamworksNotInitialized", fetched);
            // The grid stays empty, yet the pressed tab turns black and the other tab gray, so the
            // tab switch happens despite the failure.
            Assert.Equal(0, GameObject.Find("SteamEntriesGrid").transform.childCount);
            Assert.Equal(core.configs.Colors.Black, GameObject.Find("FriendsTab").GetComponent<UIButton>().defaultColor);
            Assert.Equal(core.configs.Colors.GrayButton, GameObject.Find("GlobalTab").GetComponent<UIButton>().defaultColor);
            Assert.DoesNotContain("Error:", run.Output);
        }

        #endregion

        #region Helpers

        //Skips the logo and the notice of a first start, then signs up
        private static void SignUp(GameRun run, string username)
        {
            // The waits let each screen come up before the next tap or click reaches it. The name
            // is typed before Accept is clicked.
            run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "type " + username, "click AcceptBtn", "wait 1");
        }

        //Theme 11 on autoplay runs into the final song, whose end shows the finished game screen
        private static void FinishGame(GameRun run)
        {
            // Theme 11 is played with autoplay on. The finished-game menu is polled for up to 50
            // s, and then 4 s more pass before the caller goes on.
            run.StartTheme(11, true);
            run.WaitUntil(() => GameObject.Find("FinishedGameMenu") != null, 50);
            run.Play("wait 4");
        }

        #endregion
    }
}
