using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using core;
using SceneSetups;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One start of the game from scene 0 on the engine stand-in, with its own data folder (fresh unless
    /// an earlier run's is handed on), fed by input-script commands; collects what the run prints.
    /// </summary>
    internal sealed class GameRun : IDisposable
    {
        /// <summary>
        /// The game's process-wide switches (input, shields) as a new process has them: each start of
        /// the game is a process of its own, while the tests make many starts in one.
        /// </summary>
        private static readonly (FieldInfo Field, object Value)[] FreshStatics = new[] { typeof(core.InputHandler), typeof(core.configs.Shields) }
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(field => !field.IsLiteral && !field.IsInitOnly)
            .Select(field => (field, field.GetValue(null)))
            .ToArray();

        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _previousOut = Console.Out;

        public GameRun(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Console.SetOut(_output);
            foreach (var (field, value) in FreshStatics)
            {
                field.SetValue(null, value);
            }

            Engine.Boot(BuildList.Scenes, DataPath);
        }

        public string DataPath { get; }

        public string Output => _output.ToString();

        /// <summary>
        /// Plays the commands and returns what they printed.
        /// </summary>
        public string Play(params string[] commands)
        {
            var start = _output.GetStringBuilder().Length;
            foreach (var command in commands)
            {
                InputScript.Play(command, _output);
            }

            return _output.ToString().Substring(start);
        }

        /// <summary>
        /// A theme in SonarScene in Default mode, as Play leads there for a synched player who has
        /// done the tutorial; with the debug panel's autoplay on when asked, and with the given
        /// chart (a chart file's text) in place of the theme's own when one is given.
        /// </summary>
        public GameManager StartTheme(int theme = 0, bool autoPlay = false, string chart = null)
        {
            Play("wait 3");
            var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
            gameManager.SetModeDefault();
            PlayerPrefs.SetInt("LevelOn", theme);
            gameManager.RestartGame();
            if (chart != null) ReplaceChart(theme, chart);
            SceneManager.LoadScene("SonarScene");
            Play("wait 0.1");
            if (autoPlay) Play("click DebugBtn", "click AutoPlayBtn", "click DebugBtn");
            return gameManager;
        }

        /// <summary>
        /// Once the next scene is set up, and before its scripts start, the theme's chart is the
        /// given one (theme 0's is also the one the Koreographer starts with).
        /// </summary>
        private void ReplaceChart(int theme, string chart)
        {
            var file = Path.Combine(DataPath, "chart.json");
            File.WriteAllText(file, chart);
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> replace = null;
            replace = (scene, mode) =>
            {
                SceneManager.sceneLoaded -= replace;
                var koreography = SonicBloom.Koreo.Koreography.Load(file);
                if (theme == 0) SonicBloom.Koreo.Koreographer.Instance.LoadedKoreography[0] = koreography;
                UnityEngine.Object.FindObjectOfType<Music.ThemeReferencer>().KoreographyThemes[theme] = koreography;
            };
            SceneManager.sceneLoaded += replace;
        }

        /// <summary>
        /// Runs the game in steps until the condition holds; the test fails if it doesn't within the
        /// given seconds.
        /// </summary>
        public void WaitUntil(Func<bool> condition, float seconds, float step = 0.1f)
        {
            var wait = "wait " + step.ToString("0.####", CultureInfo.InvariantCulture);
            for (var waited = 0f; waited < seconds && !condition(); waited += step)
            {
                Play(wait);
            }

            Assert.True(condition(), "waited " + seconds + " s");
        }

        /// <summary>
        /// Runs the game until the chart's unplayable event, where a theme's recap is taken, calling
        /// the action at that moment; then a little more, so that the recap is on the screen.
        /// </summary>
        public void WaitForRecap(float seconds, EventDispatcher.Unplayable atRecap = null)
        {
            var reached = false;
            EventDispatcher.Unplayable onUnplayable = () =>
            {
                reached = true;
                atRecap?.Invoke();
            };
            EventDispatcher.UnplayableEvent += onUnplayable;
            try
            {
                WaitUntil(() => reached, seconds);
                Play("wait 0.1");
            }
            finally
            {
                EventDispatcher.UnplayableEvent -= onUnplayable;
            }
        }

        public void Dispose()
        {
            Console.SetOut(_previousOut);
        }
    }
}
