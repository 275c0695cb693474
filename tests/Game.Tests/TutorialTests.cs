using System.Linq;
using System.Text;
using core;
using Menus;
using Player;
using Radar;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial: four stages (press, hold and release, then the double-tap stages) played on
    /// the radar to their end, which saves the tutorial as finished; a failed stage repeats; from
    /// the menu it returns to the menu. Its charts (themes 14 to 17) play in every spin from the
    /// second (4 s a spin): three notes, three holds, then the D note and the pairs (OubleA, OubleD,
    /// ComboAD, ComboDA), then the holds that start beside a note (headAF, headA).
    /// </summary>
    public class TutorialTests
    {
        [Fact]
        public void PlayedAsPromptedTheFourStagesEndSavedAsFinishedAndGoOnToTheSonar()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                run.Play("wait 3");
                // A synched player who has not done the tutorial: Play's way in (LoadScene
                // "SynchScene") leads to it.
                PlayerSaveManager.SaveSynchSetting(1);
                Object.FindObjectOfType<LoadScene>().LoadNewScene("SynchScene");
                run.Play("wait 1");

                var saveManager = Object.FindObjectOfType<PlayerSaveManager>();

                var log = PlayAsPrompted(run, 120, () => saveManager.GetFinishedTutorial());

                // The help box's prompt of each stage: press, hold, release, then double.
                Assert.Contains("InstructionTextHelp: Keep tapping in time with the beat", log);
                Assert.Contains("InstructionTextHelp: TOUCH AND HOLD", log);
                Assert.Contains("InstructionTextHelp: RELEASE", log);
                Assert.Contains("InstructionTextHelp: DOUBLE TAP", log);
                Assert.True(saveManager.GetFinishedTutorial());
                Assert.Contains("Loaded scene SonarScene", run.Play("wait 5"));
                Assert.True(InputHandler.AttackEnabled);
                Assert.DoesNotContain("Error:", run.Output);
                dataPath = run.DataPath;
            }

            using var next = new GameRun(dataPath);
            next.Play("wait 1");
            Assert.True(Object.FindObjectOfType<PlayerSaveManager>().GetFinishedTutorial());
        }

        [Fact]
        public void AMissIsTaggedAndANoteReachingTheCentreRepeatsTheStage()
        {
            using var run = new GameRun();
            run.Play("wait 3");
            Object.FindObjectOfType<LoadScene>().LoadNewScene("Tutorial");
            run.Play("wait 1");
            var manager = Object.FindObjectOfType<TutorialManager>();
            var detector = Object.FindObjectOfType<MetronomeDetector>();
            var scoreManager = Object.FindObjectOfType<ScoreManager>();

            // The first note stops the radar on the line; a tap takes it.
            PlayAsPrompted(run, 10, () => scoreManager.DestroyedTutorialEnemies == 1);

            // The second is tapped just after the line has left it, while its miss ring is still
            // on the line.
            var note = WaitFor(run, () => detector.CollidingBeats.FirstOrDefault(n => !n.IsDead), 10);
            WaitFor(run, () => AngleFromLine(detector, note) > 5.5f ? note : null, 1);
            Assert.Contains("InstructionText: MISS!", run.Play("tap", "wait 0.1", "screen"));

            // Left alone, the notes step in to the centre (the shield takes the first): the stage
            // starts again, from nothing taken, and can be played on to the next.
            var resetSpin = 0;
            EventDispatcher.ResetSpin onReset = () => resetSpin++;
            EventDispatcher.ResetSpinEvent += onReset;
            try
            {
                WaitFor(run, () => resetSpin > 0 ? manager : null, 20);
            }
            finally
            {
                EventDispatcher.ResetSpinEvent -= onReset;
            }

            Assert.Contains("GameOverText: GAME OVER", run.Play("wait 0.5", "screen"));
            Assert.Equal(0, scoreManager.DestroyedTutorialEnemies);
            PlayAsPrompted(run, 20, () => manager.CurrentSpin == 2);
            Assert.Equal(2, manager.CurrentSpin);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void FromTheMenusTutorialButtonTheEndReturnsToTheMenu()
        {
            using var run = new GameRun();
            run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "click GuestBtn", "wait 1");
            run.Play("click OptionsBtn", "wait 0.5", "click TutorialBtn", "wait 1");
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);

            var saveManager = Object.FindObjectOfType<PlayerSaveManager>();
            PlayAsPrompted(run, 120, () => saveManager.GetFinishedTutorial());

            Assert.Contains("Loaded scene MainMenu", run.Play("wait 5"));
            Assert.DoesNotContain("Loaded scene SonarScene", run.Output);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void LeavingTheTutorialByThePauseMenuGivesTheAttackBack()
        {
            using var run = new GameRun();
            run.Play("wait 3");
            Object.FindObjectOfType<LoadScene>().LoadNewScene("Tutorial");
            run.Play("wait 1");
            Assert.False(InputHandler.AttackEnabled);

            var log = run.Play("press Pause", "wait 1", "click ExitButton", "wait 3");

            Assert.Contains("Loaded scene MainMenu", log);
            Assert.True(InputHandler.AttackEnabled);
        }

        /// <summary>Runs frame by frame until the value is there (or the time is up).</summary>
        private static T WaitFor<T>(GameRun run, System.Func<T> value, float seconds) where T : class
        {
            for (var t = 0f; t < seconds && value() == null; t += 1 / 60f)
            {
                run.Play("wait 0.0167");
            }

            Assert.NotNull(value());
            return value();
        }

        /// <summary>
        /// Plays as the tutorial asks until it is left, the condition holds or the time is up: when a
        /// first-seen note has stopped the radar on the line (a pause step), or the line reaches the
        /// centre of a note of a kind seen so, a note is tapped, a pair or a D note taken with two
        /// fingers together, a hold's head (with two fingers when it comes in a pair) held and its
        /// tail released. Prints the screen before each input: the prompts shown are in the log.
        /// </summary>
        private static string PlayAsPrompted(GameRun run, float seconds, System.Func<bool> until = null)
        {
            var log = new StringBuilder();
            var detector = Object.FindObjectOfType<MetronomeDetector>();
            var paused = false;
            // The first note of each kind stops the radar on the line until it is played: the
            // kinds seen so are then played as the line reaches them.
            var shown = new System.Collections.Generic.HashSet<string>();
            EventDispatcher.PauseStepTutorial onPause = p =>
            {
                paused = p;
                if (p) shown.UnionWith(detector.CollidingBeats.Select(Kind));
            };
            EventDispatcher.PauseStepTutorialEvent += onPause;
            try
            {
                // Notes are pooled: one comes back at another time.
                var done = new System.Collections.Generic.HashSet<(Enemies.EnemyBehavior, float)>();
                var fingers = 0;
                for (var t = 0f;
                     t < seconds && SceneManager.GetActiveScene().name == "Tutorial" && until?.Invoke() != true;
                     t += 1 / 60f)
                {
                    var note = detector.CollidingBeats.FirstOrDefault();
                    if (note != null && !done.Contains((note, note.EnemyTime)) &&
                        (paused || shown.Contains(Kind(note)) && OnLine(detector, note)))
                    {
                        var together = detector.CollidingBeats.Where(n => n.EnemyTime == note.EnemyTime).ToList();
                        done.UnionWith(together.Select(n => (n, n.EnemyTime)));
                        var inputs = note.EnemyBTag == "tail" ? Enumerable.Repeat("up", fingers).DefaultIfEmpty("tap").ToArray()
                            : together.Any(n => n.EnemyBTag == "head") ? new[] { together.Count > 1 ? "double" : "down" }
                            : together.Count > 1 || note.EnemyType == "BeatD" ? new[] { "double", "up", "up" }
                            : new[] { "tap" };
                        log.Append(run.Play("screen"));
                        log.Append(run.Play(inputs));
                        fingers = inputs[0] == "double" && inputs.Length == 1 ? 2
                            : inputs[0] == "down" ? 1
                            : inputs[0] == "up" ? 0 : fingers;
                        continue;
                    }

                    log.Append(run.Play("wait 0.0167"));
                }
            }
            finally
            {
                EventDispatcher.PauseStepTutorialEvent -= onPause;
            }

            return log.ToString();
        }

        /// <summary>The line is on the note's centre (it turns 1.5 degrees a frame).</summary>
        private static bool OnLine(MetronomeDetector detector, Enemies.EnemyBehavior note)
        {
            return Mathf.Abs(AngleFromLine(detector, note)) <= 1f;
        }

        /// <summary>What makes a note new to the tutorial: its type, hold part and spin text.</summary>
        private static string Kind(Enemies.EnemyBehavior note)
        {
            return note.EnemyBTag == "tail" ? "tail" : note.EnemyType + note.EnemyBTag + note.EnemyTutorialControl;
        }

        /// <summary>Degrees from the line to the note, counterclockwise: behind the turning line.</summary>
        private static float AngleFromLine(MetronomeDetector detector, Enemies.EnemyBehavior note)
        {
            Vector2 line = detector.transform.rotation * Vector3.up, at = note.transform.position;
            return (float)System.Math.Atan2(line.x * at.y - line.y * at.x, line.x * at.x + line.y * at.y) * Mathf.Rad2Deg;
        }
    }
}
