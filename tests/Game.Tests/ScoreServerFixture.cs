/*
 * Runs the score server as its own dotnet process on a loopback port and points the game at it
 * through an environment variable. The fixture binds a listener to port 0 to get a free port,
 * releases it, and finds the newest ScoreServer.dll under the solution's stubs folder. It starts
 * the server with that port and a per-fixture temp data folder, and blocks until an HTTP request
 * succeeds. ScoreHost saves the earlier GAME_HOST_MAP value when built, rewrites it to map
 * scores.example to a loopback port, and puts it back on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// The score-server stand-in on a free local port, started once for a test class and
    /// stopped after it.
    /// </summary>
    public sealed class ScoreServerFixture : IDisposable
    {
        private readonly Process _server;
        /// <summary>
        /// A fresh Guid per fixture keeps each server's data apart; the server gets it through
        /// SCORE_SERVER_DATA, and Dispose deletes it.
        /// </summary>
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests", "server-" + Guid.NewGuid().ToString("N"));

        public ScoreServerFixture()
        {
            // Port 0 lets the system pick a free port; the listener is stopped before the server
            // starts so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The DLL path is quoted so a path with spaces stays one argument; the port follows as
            // the second argument.
            var start = new ProcessStartInfo("dotnet", $"\"{FindServer()}\" {Port}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["SCORE_SERVER_DATA"] = _dataPath;
            _server = Process.Start(start);
            // The empty handlers plus BeginOutputReadLine/BeginErrorReadLine keep draining the
            // redirected pipes, so the server is not stalled by a full pipe buffer.
            _server.OutputDataReceived += (_, _) => { };
            _server.ErrorDataReceived += (_, _) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            WaitUntilAnswering();
        }

        public int Port { get; }

        private static string FindServer()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (folder != null && !File.Exists(Path.Combine(folder.FullName, "Game.slnx")))
            {
                folder = folder.Parent;
            }

            var bin = new DirectoryInfo(Path.Combine(folder!.FullName, "stubs", "ScoreServer", "bin"));
            // When several builds exist, the most recently written DLL is used; First throws if
            // there is none.
            return bin.GetFiles("ScoreServer.dll", SearchOption.AllDirectories)
                .OrderByDescending(f => f.LastWriteTimeUtc).First().FullName;
        }

        private void WaitUntilAnswering()
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(1) };
            // Up to 100 tries, each up to the 1 s timeout plus a 200 ms sleep: about 20 s if
            // connections are refused at once, up to 120 s if each one times out.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    // GetStringAsync also fails on a non-success status, so an error reply counts
                    // as not answering; Wait wraps every failure in the AggregateException caught
                    // below.
                    client.GetStringAsync($"http://127.0.0.1:{Port}/GetScore.php?LoadMode=0").Wait();
                    return;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(200);
                }
            }

            throw new InvalidOperationException("The score server did not answer on port " + Port);
        }

        public void Dispose()
        {
            // The process must have exited before its data folder is deleted below.
            _server.Kill();
            _server.WaitForExit();
            _server.Dispose();
            if (Directory.Exists(_dataPath)) Directory.Delete(_dataPath, true);
        }
    }

    /// <summary>
    /// Points the game's score host (GAME_HOST_MAP) at a port of this machine for a test class, and
    /// puts the earlier setting back when disposed.
    /// </summary>
    internal sealed class ScoreHost : IDisposable
    {
        private const string HostMap = "GAME_HOST_MAP";

        /// <summary>
        /// May be null; setting null back on Dispose removes the variable.
        /// </summary>
        private readonly string _previousHostMap = Environment.GetEnvironmentVariable(HostMap);

        public void At(int port)
        {
            // Replaces the whole variable with one mapping, in the form host=ip:port.
            Environment.SetEnvironmentVariable(HostMap, "scores.example=127.0.0.1:" + port);
        }

        /// <summary>
        /// A closed local port: every request to the score server fails at once.
        /// </summary>
        public void Offline()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            At(port);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(HostMap, _previousHostMap);
        }
    }
}
