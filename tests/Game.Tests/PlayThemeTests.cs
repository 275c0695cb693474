using System;
using System.Linq;
using core.configs;
using Player;
using Radar;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Playing theme 0 in SonarScene, game over and retry and pause, then the
    /// rules they rest on. Theme 0's chart: countdown in the first spin, plain notes from the
    /// second (4 s a spin at 240 BPM).
    /// </summary>
    public class PlayThemeTests
    {

        /// <summary>
        /// Waits for the line to reach a note (the first that meets the filter), then gives the
        /// command while the line's aim point is across the note's centre (perfect) or while it
        /// only touches the note's edge (good). Grades compare the x of the two points.
        /// </summary>
        private static Enemies.EnemyBehavior TapNote(GameRun run, bool onCentre, string command = "tap",
            Predicate<Enemies.EnemyBehavior> filter = null)
        {
            var detector = Object.FindObjectOfType<MetronomeDetector>();
            float Offset(Enemies.EnemyBehavior e) => Mathf.Abs(Mathf.Abs(detector.GetCollidingAimPoint(e).x) -
                                                               Mathf.Abs(e.BeatCollider.bounds.center.x));
            bool Ready(Enemies.EnemyBehavior e) => (filter == null || filter(e)) &&
                                                   (onCentre ? Offset(e) < 0.09f : Offset(e) > 0.1f);
            run.WaitUntil(() => detector.CollidingBeats.Exists(Ready), 20, 1 / 60f);
            var note = detector.CollidingBeats.Find(Ready);
            run.Play(command, "wait 0.1");
            return note;
        }

        [Fact]
        public void TheCountdownShowsAndATapOnTheLineDestroysTheNoteForPoints()
        {
            using var run = new GameRun();
            run.StartTheme();

            Assert.Contains("Countdown: 3", run.Play("wait 2.5", "screen"));

            // Tapped with the line on the note's centre: a perfect hit in the outer ring.
            var note = TapNote(run, true);

            Assert.True(note.InPool || note.IsDead);
            Assert.Equal(10, Object.FindObjectOfType<PlayerManager>().Score);
            Assert.Contains("ScoreValue: 10", run.Play("screen"));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ThemeStartedOnAnyFrameSpawnsItsNotes()
        {
            // Physics steps come at 50 a second and frames at 60: six frames in a row start the
            // line at every phase of the steps.
            for (var frame = 0; frame < 6; frame++)
            {
                using var run = new GameRun();
                for (var i = 0; i < frame; i++) run.Play("wait 0.0167");
                run.StartTheme();

                run.Play("wait 6");

                Assert.NotEmpty(Object.FindObjectOfType<Enemies.EnemyGeneration>().BeatsInRadar);
            }
        }

        [Fact]
        public void WithNoTapsTheShieldTakesTheFirstNoteTheNextEndsTheRunAndRetryPlaysAgain()
        {
            using var run = new GameRun();
            var gameManager = run.StartTheme();

            run.WaitUntil(() => Shields.GetShieldStatus() == 0, 40, 1 / 60f);
            run.Play("wait 1.1");
            Assert.False(gameManager.GameHasEnded);
            Assert.Contains("ShieldTag: x0", run.Play("screen"));

            run.WaitUntil(() => gameManager.GameHasEnded, 20, 1 / 60f);
            var screen = run.Play("wait 3", "screen");
            Assert.Contains("GameOverTitle: GAME OVER", screen);
            Assert.Contains("ScoreValueGameOver: " + core.utilities.TextUtils.GetScoreText("0"), screen);

            var retried = run.Play("click RetryButton", "wait 3", "screen");
            Assert.Contains("Loaded scene SonarScene", retried);
            Assert.DoesNotContain("GAME OVER", retried.Substring(retried.LastIndexOf("Loaded scene SonarScene")));
            Assert.False(gameManager.GameHasEnded);
            Assert.Contains("ShieldTag: x1", retried);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ThePauseButtonStopsTimeAndResumeGoesOn()
        {
            using var run = new GameRun();
            run.StartTheme();
            run.Play("wait 8");
            var compass = GameObject.Find("Compass").transform;
            var scoreManager = Object.FindObjectOfType<ScoreManager>();
            for (var i = 0; i < 6; i++) scoreManager.AddBodyPerfectSpree();

            // The touch on the button is the button's alone: no attack on the radar, the spree stays.
            Assert.DoesNotContain("Miss_Note", run.Play("click PauseButton", "wait 1"));
            Assert.True(scoreManager.OnSpree);
            var angle = compass.eulerAngles.z;
            Assert.Equal(0f, Time.timeScale);
            var pause = run.Play("wait 2", "screen");
            Assert.Contains("ResumeLabel: Resume", pause);
            Assert.Contains("ThemeNamePause: Adrift", pause);
            Assert.Equal(angle, compass.eulerAngles.z);

            run.Play("click ResumeButton", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("ResumeLabel", run.Play("wait 1", "screen"));
            Assert.NotEqual(angle, compass.eulerAngles.z);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ExitFromThePauseMenuLeavesTheThemeForTheMenu()
        {
            using var run = new GameRun();
            run.StartTheme();
            run.Play("wait 4", "click PauseButton", "wait 1");

            var output = run.Play("click ExitButton", "wait 3");

            Assert.Contains("Loaded scene MainMenu", output);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Object.FindObjectOfType<GameManager>().OnPause);
        }

        [Fact]
        public void ThePauseKeyClosesAPauseTheButtonOpened()
        {
            using var run = new GameRun();
            run.StartTheme();
            run.Play("wait 4");

            run.Play("click PauseButton", "wait 1", "press Pause", "wait 1");

            Assert.Equal(1f, Time.timeScale);
            Assert.False(Object.FindObjectOfType<GameManager>().OnPause);
        }

        [Fact]
        public void AnEarlyTapIsGoodAndTheInnerRingPaysLess()
        {
            using var run = new GameRun();
            run.StartTheme();
            var player = Object.FindObjectOfType<PlayerManager>();

            // The first note as the line touches it: good, 5 in the outer ring.
            TapNote(run, false);
            Assert.Equal(5, player.Score);

            // A lap later the second spin's notes are one ring in: a perfect hit there is worth 8.
            TapNote(run, true, "tap", e => e.Sector == 2);
            Assert.Equal(13, player.Score);
        }

        [Fact]
        public void ATapWithNoNoteOnTheLineBreaksTheSpree()
        {
            using var run = new GameRun();
            run.StartTheme();
            var scoreManager = Object.FindObjectOfType<ScoreManager>();
            run.Play("wait 10");
            for (var i = 0; i < 6; i++) scoreManager.AddBodyPerfectSpree();
            Assert.True(scoreManager.OnSpree);

            Assert.Contains("sound Miss_Note", run.Play("tap", "wait 0.1"));

            Assert.False(scoreManager.OnSpree);
            Assert.Equal(0, scoreManager.PerfectSpree);
        }

        [Fact]
        public void SpreeMultipliersComeAt24And49And99AndA100SpreeAddsAShield()
        {
            using var run = new GameRun();
            run.StartTheme();
            run.Play("wait 10");
            var scoreManager = Object.FindObjectOfType<ScoreManager>();
            var player = Object.FindObjectOfType<PlayerManager>();

            // Spree hits past the minimum of 4: the chain's total (5, 6, ...) is added each time.
            for (var i = 0; i < 5; i++) scoreManager.AddBodyPerfectSpree();
            Assert.Equal(5, player.Score);

            // Total 23 and 24: plain, then x2 of the chain's added count.
            while (scoreManager.AddedSpreeScore + scoreManager.SpreeMinimum < 23) scoreManager.AddBodyPerfectSpree();
            var before = player.Score;
            scoreManager.AddBodyPerfectSpree();
            Assert.Equal(before + 24, player.Score);
            before = player.Score;
            var added = scoreManager.AddedSpreeScore;
            scoreManager.AddBodyPerfectSpree();
            Assert.Equal(before + 2 * added, player.Score);
            Assert.Contains("SpreeMultiplierValue: x2", run.Play("screen"));

            while (scoreManager.AddedSpreeScore + scoreManager.SpreeMinimum < 49) scoreManager.AddBodyPerfectSpree();
            scoreManager.AddBodyPerfectSpree();
            Assert.Contains("SpreeMultiplierValue: x3", run.Play("screen"));

            while (scoreManager.AddedSpreeScore + scoreManager.SpreeMinimum < 99) scoreManager.AddBodyPerfectSpree();
            Assert.Equal(1, Shields.CurrentShields);
            scoreManager.AddBodyPerfectSpree();
            var screen = run.Play("screen");
            Assert.Contains("SpreeMultiplierValue: x4", screen);
            Assert.Equal(2, Shields.CurrentShields);
            Assert.Contains("ShieldTag: x2", screen);
        }

        [Fact]
        public void AfterAThemesEndANewSpreeAtX2ShowsItsMultiplierAgain()
        {
            using var run = new GameRun();
            run.StartTheme(1, true);
            var scoreManager = Object.FindObjectOfType<ScoreManager>();
            void SpreeToX2()
            {
                while (scoreManager.AddedSpreeScore + scoreManager.SpreeMinimum < 25) scoreManager.AddBodyPerfectSpree();
                Assert.Contains("SpreeMultiplierValue: x2", run.Play("wait 0.5", "screen"));
            }

            run.Play("wait 6");
            SpreeToX2();

            // The theme's end clears the spree and its label; the next theme's spree is new.
            var nextTheme = Object.FindObjectOfType<Music.NextTheme>();
            run.WaitUntil(() => nextTheme.ActiveSong == 2, 20);
            run.Play("wait 6");
            SpreeToX2();
        }

        [Fact]
        public void AHoldTakenAtItsHeadScoresItsBodyAndLeavesTheTailAlone()
        {
            using var run = new GameRun();
            run.StartTheme();
            var player = Object.FindObjectOfType<PlayerManager>();
            var scoreManager = Object.FindObjectOfType<ScoreManager>();

            var head = TapNote(run, true, "down", e => e.EnemyBTag == "head");
            var container = head.transform.parent;
            var tail = container.GetChild(6).GetComponent<Enemies.EnemyBehavior>();
            Assert.Equal(10, player.Score);

            // Held, the line eats the arc: each body leaving the line adds to the spree and scores
            // EnemyBBodiesScore (5) a sector (3); at its last points the arc bursts, and the head
            // and the bodies left go back to the pool: the one on the line scores as it leaves once
            // the head is back in the pool, so not in the spree.
            run.Play("wait 0.8");
            Assert.Equal(10 + 4 * 15, player.Score);
            Assert.Equal(4, scoreManager.PerfectSpree);
            Assert.Same(tail.transform, container.GetChild(0));
            Assert.Equal(1, container.childCount);

            // Let go, the tail is left on the radar as a single note.
            run.Play("up", "wait 1.5");
            Assert.False(tail.InPool);
            Assert.Equal("BeatA", tail.EnemyType);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ThePayloadsOfTheChartPickTheKindsOfNotes()
        {
            using var run = new GameRun();
            run.StartTheme();
            var generation = Object.FindObjectOfType<Enemies.EnemyGeneration>();

            // The third spin (beats 32 to 48, 8 to 12 s): a hold, a D100, an int 100 and a -100.
            run.Play("wait 9.5");
            Enemies.EnemyBehavior At(float time) => generation.BeatsInRadar.Find(e => e.EnemyTime == time);

            var head = At(8.5f);
            Assert.Equal("head", head.EnemyBTag);
            var container = head.transform.parent;
            Assert.Equal("EnemyBContainer(Clone)", container.name);
            Assert.Equal(new[] { "head", "body", "body", "body", "body", "body", "tail" },
                Enumerable.Range(0, 7).Select(i => container.GetChild(i).GetComponent<Enemies.EnemyBehavior>().EnemyBTag));
            Assert.NotNull(container.GetChild(7).GetComponent<LineRenderer>());
            Assert.Same(container.GetChild(6).gameObject, head.TailSibling);

            Assert.Equal("BeatD", At(10.125f).EnemyType);
            Assert.Equal(2, At(10.125f).EnemyDLife);
            Assert.Equal("BeatA", At(10.75f).EnemyType);
            Assert.Equal("BeatB", At(11.25f).EnemyType);
            Assert.Equal("", At(11.25f).EnemyBTag);
        }

        [Fact]
        public void PayloadsAbove300AreJudgedOnceTheSpinsOtherNotesAreOut()
        {
            // Beat 18's -399 waits on beat 19's note and is a B note; beat 21 has a 399 on both
            // tracks, one note.
            const string chart = @"{ ""name"": ""Theme1"", ""sampleRate"": 48000, ""clipLengthSeconds"": 30, ""tempo"": 240,
                ""tracks"": [ { ""eventID"": ""Master"", ""events"": [ { ""beat"": 16, ""text"": ""counter0"" } ] },
                  { ""eventID"": ""Beats"", ""events"": [ { ""beat"": 17 }, { ""beat"": 18, ""int"": -399 }, { ""beat"": 19 },
                    { ""beat"": 21, ""int"": 399 }, { ""beat"": 22 } ] },
                  { ""eventID"": ""Extra"", ""events"": [ { ""beat"": 21, ""int"": 399 } ] } ] }";
            using var run = new GameRun();
            run.StartTheme(chart: chart);
            var generation = Object.FindObjectOfType<Enemies.EnemyGeneration>();

            run.Play("wait 5.5");

            Assert.Equal(new[] { 4.25f, 4.5f, 4.75f, 5.25f, 5.5f }, generation.BeatsInRadar.Select(e => e.EnemyTime).OrderBy(t => t));
            Assert.Equal("BeatB", generation.BeatsInRadar.Find(e => e.EnemyTime == 4.5f).EnemyType);
            Assert.Equal("BeatA", generation.BeatsInRadar.Find(e => e.EnemyTime == 5.25f).EnemyType);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ASpeedMarkerIsReadAlikeWhereTheDecimalMarkIsAComma()
        {
            const string chart = @"{ ""name"": ""Theme1"", ""sampleRate"": 48000, ""clipLengthSeconds"": 30, ""tempo"": 240,
                ""tracks"": [ { ""eventID"": ""Master"", ""events"": [ { ""beat"": 16, ""text"": ""counter0"" },
                    { ""beat"": 20, ""text"": ""speed_x0.5;none;none"" } ] },
                  { ""eventID"": ""Beats"", ""events"": [ { ""beat"": 17 } ] }, { ""eventID"": ""Extra"" } ] }";
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                using var run = new GameRun();
                run.StartTheme(chart: chart);

                run.Play("wait 6");

                Assert.Equal(128, Object.FindObjectOfType<Koreographer.RhythmEnemyController>().NumberOfBeatsPerSpin);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AConeMarkerTakesTheConesClipsToItsSize()
        {
            using var run = new GameRun();
            run.StartTheme(0, true);
            var modifier = Object.FindObjectOfType<CompassModifier>();

            // cone_3 at beat 16.5, cone_4 at beat 48 (12 s).
            run.Play("wait 14");

            Assert.Equal("Compass4", modifier.CompassType);
        }

        [Fact]
        public void ATapTakesOneLifeOfADNote()
        {
            using var run = new GameRun();
            run.StartTheme();

            var note = TapNote(run, true, filter: e => e.EnemyType == "BeatD");

            Assert.Equal(1, note.EnemyDLife);
            Assert.False(note.IsDead || note.InPool);
        }

        [Fact]
        public void OfTwoNotesOnTheLineATapTakesTheFrontOne()
        {
            using var run = new GameRun();
            run.StartTheme();
            var detector = Object.FindObjectOfType<MetronomeDetector>();

            // A second spin's note, one ring in, and a third spin's note at the same angle.
            run.WaitUntil(() => detector.CollidingBeats.Count == 2, 20, 1 / 60f);
            var front = detector.CollidingBeats[0];
            var back = detector.CollidingBeats[1];
            Assert.Equal(2, front.Sector);
            Assert.Equal(3, back.Sector);

            run.Play("wait 0.03", "tap", "wait 0.1");

            Assert.True(front.IsDead || front.InPool);
            Assert.False(back.IsDead || back.InPool);
        }

        [Fact]
        public void ASecondFingerOnTwoNotesOnTheLineTakesTheBackOneToo()
        {
            using var run = new GameRun();
            run.StartTheme();
            var detector = Object.FindObjectOfType<MetronomeDetector>();

            // The same pair as above: a first finger takes the front note and, put down a frame
            // later while it is held, a second finger is a double attack that takes the back one.
            run.WaitUntil(() => detector.CollidingBeats.Count == 2, 20, 1 / 60f);
            var front = detector.CollidingBeats[0];
            var back = detector.CollidingBeats[1];

            run.Play("wait 0.03", "down", "down", "up", "up", "wait 0.1");

            Assert.True(front.IsDead || front.InPool);
            Assert.True(back.IsDead || back.InPool);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ASpeedChangeTakesTheNotesBackToThePool()
        {
            using var run = new GameRun();
            run.StartTheme();
            var generation = Object.FindObjectOfType<Enemies.EnemyGeneration>();
            run.Play("wait 6");
            Assert.NotEmpty(generation.BeatsInRadar);

            core.EventDispatcher.OnSpeedChange(1f);
            run.Play("wait 1");

            Assert.Empty(generation.BeatsInRadar);
            Assert.Equal(40, generation.BeatsPool.Count);
            Assert.All(generation.BeatsPool, e => Assert.True(e != null && e.InPool));

            // The next spin's notes come from the pool again.
            run.Play("wait 4.5");
            Assert.NotEmpty(generation.BeatsInRadar);
        }

        [Fact]
        public void ANewerBundledTrackFileTakesThePlaceOfTheOlderCopy()
        {
            using var run = new GameRun();
            var copy = System.IO.Path.Combine(run.DataPath, "data_tracks.json");
            System.IO.File.WriteAllText(copy, "{\"Themes\": []}");
            System.IO.File.SetLastWriteTimeUtc(copy, new DateTime(2020, 1, 1));

            run.StartTheme();

            var bundled = System.IO.Path.Combine(Application.streamingAssetsPath, "data_tracks.json");
            Assert.Equal(System.IO.File.ReadAllText(bundled), System.IO.File.ReadAllText(copy));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ALaterThemePlaysItsOwnChart()
        {
            using var run = new GameRun();
            run.StartTheme(3);
            var generation = Object.FindObjectOfType<Enemies.EnemyGeneration>();

            var output = run.Play("wait 5.5");

            Assert.Contains("Starting song 3", output);
            Assert.Equal("Theme4", SonicBloom.Koreo.Koreographer.Instance.GetKoreographyAtIndex(0).name);
            Assert.Equal(new[] { 4.25f, 5.25f, 6.25f, 7.25f }, generation.BeatsInRadar.Select(e => e.EnemyTime));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ABombBurstsTheNotesOnTheRadarForPoints()
        {
            using var run = new GameRun();
            run.StartTheme();
            var player = Object.FindObjectOfType<PlayerManager>();
            var generation = Object.FindObjectOfType<Enemies.EnemyGeneration>();
            run.Play("wait 6");
            var notes = generation.BeatsInRadar.Count;
            Assert.True(notes > 2);

            // What the Master track's "bomb_" action does after showing the bomb.
            Object.FindObjectOfType<GameManager>().ExplodeGenericBomb(false);
            run.Play("wait 1");

            Assert.Equal(notes * 10 + 50, player.Score);
            Assert.Empty(generation.BeatsInRadar);
        }
    }
}
