/*
 * Plays the credits, the idle demo video, the exit popup and the debug panel, each in a fresh
 * GameRun with the score host set offline. Most tests reach the main menu as a guest through
 * ToGuestMenu. They then advance time with waits and read the printed screen, scene objects,
 * PlayerPrefs or Engine.QuitRequested. The debug tests skip the menu and start theme 0 with
 * StartTheme. Wait lengths are set against the game's own timers, so each asserted scene change
 * has to land inside a given window.
 */
using System;
using System.Net.Sockets;
using core.configs;
using Player;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The credits from the options window, the idle demo video and the exit popup, played from
    /// scene 0 through a guest's main menu; the debug menu in SonarScene.
    /// </summary>
    public class CreditsVideoExitTests : IDisposable
    {
        /// <summary>
        /// Each test instance builds its own host and disposes it in Dispose.
        /// </summary>
        private readonly ScoreHost _host = new ScoreHost();

        public CreditsVideoExitTests()
        {
            // With the host offline, only the guest path reaches the menu.
            _host.Offline();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        #region Credits

        [Fact]
        public void CreditsShowIntroTitleAndSectionsThenReturnToTheMenuByThemselves()
        {
            using var run = new GameRun();
            ToGuestMenu(run);

            var intro = run.Play("click OptionsBtn", "wait 0.5", "tap", "click CreditsBtn", "wait 1", "screen");
            Assert.Contains("Loaded scene Credits", intro);
            Assert.Contains("sound Credits_Theme", intro);
            Assert.Contains("CreditsName: A game by", intro);

            // The credits advance by themselves: the title appears 6 s after the intro, and the
            // first section 6 s after that.
            var title = run.Play("wait 6", "screen");
            Assert.Contains("CreditsTitleText: CREDITS", title);
            var firstSection = run.Play("wait 6", "screen");
            Assert.Contains("director: DIRECTOR", firstSection);
            var lastSection = run.Play("wait 27.5", "screen");
            Assert.Contains("thanks1: SPECIAL THANKS", lastSection);

            // Counting from the 1 s after the click, 1 + 6 + 6 + 27.5 + 3.5 = 44 s pass before
            // MainMenu loads with no input.
            var end = run.Play("wait 3.5");
            Assert.Contains("Loaded scene MainMenu", end);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ATapSkipsTheCreditsAtOnce()
        {
            using var run = new GameRun();
            ToGuestMenu(run);
            run.Play("click OptionsBtn", "wait 0.5", "click CreditsBtn", "wait 1");

            // A single tap during the credits loads MainMenu within half a second.
            var skip = run.Play("tap", "wait 0.5");

            Assert.Contains("Loaded scene MainMenu", skip);
        }

        #endregion

        #region Idle demo

        [Fact]
        public void FortyFiveSecondsIdleOnTheMenuPlayTheDemoVideoAndATapGoesOnToTheGame()
        {
            using var run = new GameRun();
            ToGuestMenu(run);

            // Nothing loads in the first 42 s idle. The next 4 s cross the 45 s mark, bringing the
            // total to 46 s, and the demo scene loads.
            Assert.DoesNotContain("Loaded scene", run.Play("wait 42"));
            var demo = run.Play("wait 3", "wait 1");
            Assert.Contains("Loaded scene GameplayVideoScene", demo);
            Assert.True(UnityEngine.Object.FindObjectOfType<VideoPlayer>().isPlaying);
            // The how-to-play image is visible over the playing video.
            Assert.True(GameObject.Find("HowToPlayImage").GetComponent<Image>().color.a > 0f);

            // The game it goes on to is played in the default mode, so its score is the theme's.
            var game = run.Play("tap", "wait 1");
            Assert.Contains("Loaded scene SynchronizeSound", game);
            Assert.Equal("Default", UnityEngine.Object.FindObjectOfType<GameManager>().GetModePlaying());
        }

        [Fact]
        public void AKeyOnTheMenuStartsTheIdleCountAgain()
        {
            using var run = new GameRun();
            ToGuestMenu(run);

            // The key at 30 s restarts the count, so nothing loads in the next 30 s. The 16 s
            // after that put the run 46 s past the key, which is beyond 45 s, and the demo loads.
            var idle = run.Play("wait 30", "press MenuDown", "wait 30");

            Assert.DoesNotContain("Loaded scene", idle);
            Assert.Contains("Loaded scene GameplayVideoScene", run.Play("wait 16"));
        }

        #endregion

        #region Debug menu

        [Fact]
        public void DebugAutoplayDestroysTheNotesWithoutInput()
        {
            using var run = new GameRun();
            // StartTheme runs on a fresh run without the menu. It waits 3 s and then loads
            // SonarScene itself.
            run.StartTheme();

            // Autoplay and the song timer are switched on from the debug panel. After 9 s the
            // timer must read 0:8 of 0:30.
            var debug = run.Play("click DebugBtn", "click AutoPlayBtn", "click SongTimerBtn", "wait 9", "screen");

            // The notes of the second spin are hit for points and none reaches the shield.
            var scoreManager = UnityEngine.Object.FindObjectOfType<ScoreManager>();
            Assert.True(scoreManager.TotalGoods + scoreManager.TotalPerfects >= 4);
            // The shield tag still at x1 is how the test sees that no note got through.
            Assert.Contains("ShieldTag: x1", debug);
            Assert.Contains("SongTimerText: 0:8 / 0:30", debug);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void PerfectAutoplayScoresEachNoteOnTheHud()
        {
            using var run = new GameRun();
            run.StartTheme();

            // The debug button is clicked again to close the panel, and then 9 s of perfect
            // autoplay run.
            var screen = run.Play("click DebugBtn", "click AutoPlayBtn", "click AutoPlayPerfectBtn", "click DebugBtn",
                "wait 9", "screen");

            var score = UnityEngine.Object.FindObjectOfType<PlayerManager>().Score;
            Assert.True(score > 0);
            // The trailing newline makes the match exact, so a longer number that starts with the
            // same digits cannot pass.
            Assert.Contains("ScoreValue: " + score + "\n", screen);
        }

        [Fact]
        public void TheDebugPanelsTimeScaleIsAPercentageWithADecimalPointAndItsOtherSwitchesTakeEffect()
        {
            using var run = new GameRun();
            run.StartTheme();

            // Typing 62.5 into the panel is read as a percentage with a decimal point, which gives
            // Time.timeScale 0.625.
            var panel = run.Play("click DebugBtn", "type 62.5", "click CollidersBtn", "click AddShieldsBtn", "screen");

            Assert.Equal(0.625f, Time.timeScale);
            Assert.True(GameObject.Find("ColliderDebugArea").activeSelf);
            Assert.Contains("ShieldTag: x50", panel);
            // Clicking the debug button again closes the panel without an error, after which Find
            // no longer finds it.
            Assert.False(run.Play("click DebugBtn", "wait 0.1").Contains("Error:"));
            Assert.Null(GameObject.Find("DebugPanel"));
        }

        #endregion

        #region Exit

        [Fact]
        public void CancelOnTheMenuAsksAndYesEndsTheRun()
        {
            using var run = new GameRun();
            ToGuestMenu(run);

            // Cancel on the menu only opens the exit popup, and no quit is requested yet.
            var popup = run.Play("press Cancel", "wait 1", "screen");
            Assert.Contains("ExitMsg: Do you want to exit?", popup);
            Assert.False(Engine.QuitRequested);

            // Only the Yes button sets the engine's quit request.
            run.Play("click YesBtn");
            Assert.True(Engine.QuitRequested);
            // The headphones notice shows again on the next start.
            Assert.Equal(0, PlayerPrefs.GetInt("PlayHeadphoneNotice"));
        }

        [Fact]
        public void ASecondCancelClosesTheExitPopupAndTheGameGoesOn()
        {
            using var run = new GameRun();
            ToGuestMenu(run);

            // A second Cancel closes the popup. After 1.5 s the menu's EXIT text is on screen
            // again and no quit has been requested.
            var menu = run.Play("press Cancel", "wait 1", "press Cancel", "wait 1.5", "screen");

            Assert.DoesNotContain("ExitMsg", menu);
            Assert.Contains("ExitText: EXIT", menu);
            Assert.False(Engine.QuitRequested);
        }

        #endregion

        #region Helpers


        //Skips the logo and the notice of a first start and enters as a guest
        private static void ToGuestMenu(GameRun run)
        {
            // These are the same steps as SignUp in the share tests, except that the guest button
            // replaces typing a name.
            run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "click GuestBtn", "wait 1");
        }

        #endregion
    }
}
