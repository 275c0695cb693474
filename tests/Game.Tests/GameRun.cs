using System;
using System.IO;
using SceneSetups;
using StandIn;

namespace Game.Tests
{
    /// <summary>
    /// One start of the game from scene 0 on the engine stand-in, with its own data folder (fresh unless
    /// an earlier run's is handed on), fed by input-script commands; collects what the run prints.
    /// </summary>
    internal sealed class GameRun : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _previousOut = Console.Out;

        public GameRun(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Console.SetOut(_output);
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

        public void Dispose()
        {
            Console.SetOut(_previousOut);
        }
    }
}
