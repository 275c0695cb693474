using System.Collections.Generic;
using System.Globalization;
using core.configs;
using Koreographer;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Sound synchronisation: taps in time with the sync clip's beats give the device delay and
    /// Continue; taps off the beat give neither.
    /// </summary>
    public class SynchronizationTests
    {
        /// <summary>
        /// The first tap starts the sync clip this many frames later (the scene's SongDelay, 1 s).
        /// </summary>
        private const int SongDelayFrames = 60;
        private const int FramesPerBeat = 60;

        [Fact]
        public void TapsOnTheBeatSaveTheirOffsetAsDeviceDelayAndContinueGoesOn()
        {
            using var run = ReachSynchScene();

            // Taps 0.1 s after each beat: the five agreeing taps ContinuedBeats names are not
            // enough, one more is.
            var taps = TapsAfterBeats(0.1, 0.1, 0.1, 0.1, 0.1, 0.1);
            var controller = Object.FindObjectOfType<SynchronizingController>();
            run.Play(taps[..^2]);
            Assert.False(controller.ContinueEnabled);
            run.Play(taps[^2..]);

            Assert.True(controller.ContinueEnabled);
            // The tap is read one frame before the clip's clock moves on in that frame.
            Assert.InRange(Settings.GetPlayersDelay(), 0.1f - 0.02f, 0.1f + 0.005f);

            var log = run.Play("click ContinueButton", "wait 0.5");

            Assert.Equal(1, Object.FindObjectOfType<PlayerSaveManager>().GetSynchSettings());
            // The tutorial is not finished yet, so it comes first (through the load screen).
            Assert.Contains("Loaded scene LoadScreen", log);
            Assert.Equal(Scenes.Order.TutorialScene, PlayerPrefs.GetInt("CurrentSceneLoaded"));
        }

        [Fact]
        public void TapsOffTheBeatSaveNoDelayAndKeepContinueClosed()
        {
            using var run = ReachSynchScene();

            run.Play(TapsAfterBeats(0.1, 0.35, 0.1, 0.35, 0.1, 0.35, 0.1));

            var controller = Object.FindObjectOfType<SynchronizingController>();
            Assert.NotEmpty(controller.PlayerDelays);
            Assert.False(controller.ContinueEnabled);
            Assert.False(PlayerPrefs.HasKey("DeviceDelay"));

            var log = run.Play("click ContinueButton", "wait 0.5");

            Assert.DoesNotContain("Loaded scene", log);
            Assert.Equal(0, Object.FindObjectOfType<PlayerSaveManager>().GetSynchSettings());
        }

        private static GameRun ReachSynchScene()
        {
            var run = new GameRun();
            run.Play("wait 2");
            // What the menu's Play ends in (PlayGame): not synched yet, so the sync scene, through
            // the load screen.
            Object.FindObjectOfType<Menus.LoadScene>().LoadNewScene("SynchScene");
            Assert.Contains("Loaded scene SynchronizeSound", run.Play("wait 1.5"));
            return run;
        }

        /// <summary>
        /// A first tap that starts the clip, then one tap a beat, each the given seconds after its
        /// beat. A tap takes two frames (down, up).
        /// </summary>
        private static string[] TapsAfterBeats(params double[] offsets)
        {
            var commands = new List<string> { "tap" };
            var frame = 2;
            for (var beat = 0; beat < offsets.Length; beat++)
            {
                var tapFrame = SongDelayFrames + beat * FramesPerBeat + (int) System.Math.Round(offsets[beat] * 60);
                commands.Add("wait " + ((tapFrame - frame) / 60.0).ToString(CultureInfo.InvariantCulture));
                commands.Add("tap");
                frame = tapFrame + 2;
            }

            return commands.ToArray();
        }
    }
}
