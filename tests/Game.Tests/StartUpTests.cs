/*
 * Plays the game from its first scene through GameRun scripts and checks the start-up, sign-up,
 * guest, recovery and log-out flows. Each test creates a GameRun, sends it command strings (wait,
 * tap, type, click, screen) through Play, and checks the text Play returns, run.Output, and live
 * scene objects found with Unity's lookups. Successive Play calls continue the same run, so waits
 * add up. One ScoreServerFixture serves the whole class, while xUnit makes a new instance per
 * test, so each test gets its own ScoreHost aimed at the server. A second GameRun opened on an
 * earlier run.DataPath stands for the next start.
 */
using System;
using System.IO;
using System.Net.Sockets;
using core.configs;
using Game.UI;
using Menus;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Start-up, sign up, player colour, guest, account recovery, log out and the sign-up of a
    /// guest, played from scene 0 through the main menu's buttons.
    /// </summary>
    public class StartUpTests : IClassFixture<ScoreServerFixture>, IDisposable
    {
        private readonly ScoreServerFixture _server;
        /// <summary>
        /// One per test instance, so a test that calls Offline changes the host map only until its
        /// own Dispose.
        /// </summary>
        private readonly ScoreHost _host = new ScoreHost();

        public StartUpTests(ScoreServerFixture server)
        {
            _server = server;
            // Every test begins pointed at the live server; the offline tests override this before
            // creating their run.
            _host.At(_server.Port);
        }

        public void Dispose()
        {
            // Restores GAME_HOST_MAP to what it was before the constructor ran.
            _host.Dispose();
        }

        #region Start-up

        [Fact]
        public void FirstStartPlaysLogoThenNoticeThenAsksForAName()
        {
            using var run = new GameRun();

            var logo = run.Play("wait 1");
            Assert.Contains("Loaded scene MainMenu", run.Output);
            Assert.Contains("sound IxneFen_Logo_Audio", logo);
            Assert.True(UnityEngine.Object.FindObjectOfType<VideoPlayer>().isPlaying);
            // The managers of _preload are kept in the menu.
            Assert.NotNull(GameObject.Find("_gamemanager").GetComponent<GameManager>());
            Assert.Equal("MainMenu", GameObject.Find("_gamemanager").GetComponent<GameManager>().OnScene);

            // Waits add up across calls: this lands about 4 s into the run, during the notice; the
            // next call lands about 11 s in, at the username box.
            var notice = run.Play("wait 3", "screen");
            Assert.Contains("HeadphonesText: For the best experience, use headphones", notice);

            var usernameBox = run.Play("wait 7", "screen");
            Assert.DoesNotContain("HeadphonesText", usernameBox);
            Assert.Contains("UsernameTitle: ENTER YOUR USERNAME", usernameBox);
            // Output holds everything the run has printed so far, so this covers all three stages.
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void OneTapSkipsTheLogoOnlyAndASecondTheNotice()
        {
            using var run = new GameRun();

            // The first tap at 0.5 s ends only the logo, so 0.5 s later the notice is on screen.
            var afterFirstTap = run.Play("wait 0.5", "tap", "wait 0.5", "screen");
            Assert.Contains("HeadphonesText", afterFirstTap);

            var afterSecondTap = run.Play("tap", "wait 1", "screen");
            Assert.Contains("UsernameTitle", afterSecondTap);
        }

        [Fact]
        public void BackToTheMenuThroughTheLoadScreenTheLogoIsNotPlayedAgain()
        {
            using var run = new GameRun();
            ToUsernameBox(run);
            // Signing up first gives the menu a name to show once the scene is reloaded.
            run.Play("type J1Back", "click AcceptBtn", "wait 1");

            // Calls the loader directly, as leaving another scene would, rather than pressing a
            // menu button.
            core.Loader.GoToScene(Scenes.Order.MainMenuScene);
            var menu = run.Play("wait 1", "screen");

            Assert.Contains("Loaded scene LoadScreen", menu);
            Assert.Contains("Loaded scene MainMenu", menu);
            Assert.DoesNotContain("sound IxneFen_Logo_Audio", menu);
            Assert.Contains("Username: J1Back", menu);
            // A single GameManager shows the kept managers were not created a second time by the
            // reload.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());
            Assert.DoesNotContain("PlayerSettingsController", run.Output);
        }

        #endregion

        #region Sign up

        [Fact]
        public void AFreeNameCreatesThePlayerAndTheNextStartGoesToTheMenu()
        {
            string dataPath;
            // The first run is scoped so it is disposed before the second run opens the same data
            // path.
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToUsernameBox(run);

                var menu = run.Play("type J2Free", "click AcceptBtn", "wait 1", "screen");

                Assert.Contains("Username: J2Free", menu);
                Assert.Contains("PlayBtnText: PLAY", menu);
                Assert.Equal("J2Free", UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().GetLocalUsername());
            }

            using (var run = new GameRun(dataPath))
            {
                // Only one tap, for the logo: a later start with a player skips the notice, as the
                // asserts below check.
                var menu = run.Play("wait 0.5", "tap", "wait 1", "screen");

                Assert.DoesNotContain("HeadphonesText", menu);
                Assert.Contains("Username: J2Free", menu);
                Assert.True(UnityEngine.Object.FindObjectOfType<PlayerManager>().UsernameSet);
            }
        }

        [Fact]
        public void ATakenNameShakesTheErrorAndStaysInTheBox()
        {
            // Registers the name on the shared server in a run of its own, so it is taken when
            // this run tries it.
            SignUpAndPost("J2Taken");

            using var run = new GameRun();
            ToUsernameBox(run);
            // A marker an earlier player left, as the finished game does.
            PlayerPrefs.SetInt("gameFinished", 1);
            var box = run.Play("type J2Taken", "click AcceptBtn", "wait 1", "screen");

            Assert.Contains("ErrorMsgUsernameTxt: That username is already taken", box);
            Assert.True(GameObject.Find("UsernameSection").activeSelf);
            // The refused name writes no save file, and the marker set above is left as it was.
            Assert.False(File.Exists(Path.Combine(run.DataPath, Saves.SAVEDATA_FILE)));
            Assert.Equal(1, PlayerPrefs.GetInt("gameFinished"));
        }

        [Fact]
        public void AnEmptyNameCannotBeSubmitted()
        {
            using var run = new GameRun();
            ToUsernameBox(run);

            var box = run.Play("click AcceptBtn", "wait 1", "screen");

            // With an empty input the button is not interactable, so the click starts nothing,
            // which is why no loading sound plays.
            Assert.False(GameObject.Find("AcceptBtn").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Contains("UsernameTitle", box);
            Assert.DoesNotContain("sound Loading", box);
        }

        #endregion

        #region Player colour

        [Fact]
        public void TheChosenColourIsKeptForTheNextStart()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToUsernameBox(run);

                // Color4 is the orange entry: the asserts here and at the next start check index 4
                // and the Orange colour.
                run.Play("click ColorsBtn", "wait 0.5", "click Color4", "click ColorsBackBtn", "wait 1");
                Assert.False(GameObject.Find("UsernameSection").transform.Find("ColorsBox").gameObject.activeSelf);
                Assert.Equal(Colors.PlayerColors.Orange, GameObject.Find("InputNameTxt").GetComponent<TextMeshProUGUI>().color);

                run.Play("type J3Orange", "click AcceptBtn", "wait 1");
            }

            using (var run = new GameRun(dataPath))
            {
                run.Play("wait 0.5", "tap", "wait 1");

                Assert.Equal(4, UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().GetPlayersColor());
                Assert.Equal(4, UnityEngine.Object.FindObjectOfType<PlayerManager>().Color);
                Assert.Equal(Colors.GetPlayersColor(4), GameObject.Find("Username").GetComponent<TextMeshProUGUI>().color);
            }
        }

        #endregion

        #region Guest

        [Fact]
        public void WithoutAConnectionTheGuestBoxLeadsToTheMenuAsAGuest()
        {
            // Set before the run starts, so the first start already finds no server.
            _host.Offline();
            using var run = new GameRun();

            var guestBox = ToUsernameBox(run);
            Assert.Contains("GuestText: Play as a guest", guestBox);
            Assert.DoesNotContain("UsernameTitle", guestBox);

            var menu = run.Play("click GuestBtn", "wait 1", "screen");
            Assert.Contains("Username: GUEST", menu);
            Assert.True(UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().GetIsGuest());

            // A guest is offered to sign up later in the options.
            run.Play("click OptionsBtn", "wait 0.5");
            Assert.True(GameObject.Find("GuestSignUpSection").activeSelf);
        }

        #endregion

        #region Recover an account

        [Fact]
        public void AKnownSecurityKeyRestoresTheAccount()
        {
            // The key is the one the server handed out when this player's scores were posted.
            var securityKey = SignUpAndPost("J5Keeper");

            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("click RecoverKeyBtn", "wait 1");
            var menu = run.Play("type " + securityKey, "click AcceptKeyBtn", "wait 1", "screen");

            Assert.Contains("Username: J5Keeper", menu);
            var saveManager = UnityEngine.Object.FindObjectOfType<PlayerSaveManager>();
            Assert.Equal("J5Keeper", saveManager.GetLocalUsername());
            // Recovery brings back the stored theme string and selector flag along with the name,
            // not only the username.
            Assert.Equal("100000000000", saveManager.GetUnlockedThemes());
            Assert.True(saveManager.GetSelectorOn());
            Assert.Equal(securityKey, UnityEngine.Object.FindObjectOfType<PlayerManager>().SecurityKey);
        }

        [Fact]
        public void AnUnknownSecurityKeyShowsTheErrorAndStaysInTheBox()
        {
            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("click RecoverKeyBtn", "wait 1");

            var box = run.Play("type NOSUCHKEY", "click AcceptKeyBtn", "wait 1", "screen");

            Assert.Contains("ErrorMsgKeyTxt: That security key is not valid", box);
            Assert.True(GameObject.Find("EnterSecurityKeySection").activeSelf);
            Assert.False(File.Exists(Path.Combine(run.DataPath, Saves.SAVEDATA_FILE)));
        }

        #endregion

        #region Log out, sign a guest up

        [Fact]
        public void LogOutRemovesTheSaveAndAsksForANameAgain()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToUsernameBox(run);
                run.Play("type J6Leaver", "click AcceptBtn", "wait 1");

                // Logs out right after signing up, with the save file just written.
                var box = run.Play("click LogoutBtn", "wait 1", "screen");

                Assert.False(File.Exists(Path.Combine(dataPath, Saves.SAVEDATA_FILE)));
                Assert.Contains("UsernameTitle: ENTER YOUR USERNAME", box);
                Assert.DoesNotContain("Username: J6Leaver", box);
            }

            // The notice was seen, but with no player the next start still asks for a name.
            using (var run = new GameRun(dataPath))
            {
                // One tap only: the notice was already seen on this data path.
                var box = run.Play("wait 0.5", "tap", "wait 1", "screen");

                Assert.Contains("UsernameTitle: ENTER YOUR USERNAME", box);
                Assert.DoesNotContain("PlayBtnText", box);
            }
        }

        [Fact]
        public void AGuestSignsUpFromTheOptionsOnceConnected()
        {
            _host.Offline();
            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("click GuestBtn", "wait 1");

            // Switched back mid-run; the test expects the create button to reach the server now,
            // so the game reads the mapping after start.
            _host.At(_server.Port);
            var box = run.Play("click OptionsBtn", "wait 0.5", "click CreateBtn", "wait 1", "screen");

            Assert.Contains("UsernameTitle: ENTER YOUR USERNAME", box);
            Assert.False(GameObject.Find("Canvas").transform.Find("OptionsWindow").gameObject.activeSelf);
            // The sign-up's connection check does not send a security key of its own.
            Assert.DoesNotContain("sound Loading", box);

            // Signed up, the options show the security key section in place of the guest's sign-up.
            run.Play("type J6Joiner", "click AcceptBtn", "wait 1", "click OptionsBtn", "wait 0.5");
            // GameObject.Find returns null for inactive objects, so null here means the guest
            // section is hidden or gone.
            Assert.Null(GameObject.Find("GuestSignUpSection"));
            Assert.NotNull(GameObject.Find("SecKeySection"));
        }

        [Fact]
        public void AGuestSignUpWithoutAConnectionShowsThePopupAndStays()
        {
            _host.Offline();
            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("click GuestBtn", "wait 1");

            run.Play("click OptionsBtn", "wait 0.5", "click CreateBtn", "wait 0.5");

            // The popup is read 0.5 s after the click, while it is still shown.
            Assert.Equal("Check your internet connection", GameObject.Find("PopupMsg").GetComponent<TextMeshProUGUI>().text);
            Assert.True(GameObject.Find("GuestSignUpSection").activeSelf);
            Assert.True(UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().GetIsGuest());
        }

        #endregion

        #region Helpers



        //Skips the logo and the notice of a first start; returns the screen then shown
        private static string ToUsernameBox(GameRun run)
        {
            // Wait 0.5 s, tap to end the logo, wait 0.5 s, tap to end the notice, then 1 s for the
            // box to appear.
            return run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "screen");
        }

        //Signs a player up on a fresh start and hands its scores to the server, as a game over
        //does; returns the security key the server gave
        private static string SignUpAndPost(string username)
        {
            using var run = new GameRun();
            ToUsernameBox(run);
            run.Play("type " + username, "click AcceptBtn", "wait 1");

            // Called directly instead of finishing a game; the 0.5 s wait lets the post complete
            // before the key is read.
            UnityEngine.Object.FindObjectOfType<PlayerSaveManager>().CheckGameOverScores();
            run.Play("wait 0.5");

            var securityKey = UnityEngine.Object.FindObjectOfType<PlayerManager>().SecurityKey;
            // An empty key would mean the post did not complete, so the helper fails here instead
            // of in the calling test.
            Assert.False(string.IsNullOrEmpty(securityKey));
            return securityKey;
        }

        #endregion
    }
}
