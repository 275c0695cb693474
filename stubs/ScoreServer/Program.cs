// Stands in for the game's score server: listens on 127.0.0.1 and answers the .php routes one request at a time.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ScoreServer
{
    /// <summary>
    /// Starts the score server. Port: the first argument, else SCORE_SERVER_PORT, else 5080.
    /// Data folder: SCORE_SERVER_DATA, else "score-server" in the temp folder. Hash secret:
    /// SCORE_SERVER_SECRET, else the game's Saves.SecretKey.
    /// </summary>
    public static class Program
    {
        private const int DefaultPort = 5080;
        private const string DefaultSecret = "YOUR_SECRET_KEY";

        /// <summary>Serves until the process is stopped.</summary>
        public static int Main(string[] args)
        {
            var portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SCORE_SERVER_PORT");
            var port = DefaultPort;
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("Bad port: " + portText);
                return 2;
            }
            var data = Setting("SCORE_SERVER_DATA", Path.Combine(Path.GetTempPath(), "score-server"));
            var routes = new ScoreRoutes(new PlayerStore(data), Setting("SCORE_SERVER_SECRET", DefaultSecret));

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Score server on http://127.0.0.1:{port}/ (data: {data})");

            while (true)
            {
                Serve(listener.GetContext(), routes);
            }
        }

        private static void Serve(HttpListenerContext context, ScoreRoutes routes)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var (status, reply) = routes.Handle(request.Url.AbsolutePath, request.Url.Query);
                var body = Encoding.UTF8.GetBytes(reply);
                response.StatusCode = status;
                response.ContentType = "text/plain; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} -> {status} {reply.Split(';')[0]}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} failed: {e.Message}");
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        private static string Setting(string name, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
