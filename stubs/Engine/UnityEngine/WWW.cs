// Stand-in for Unity's WWW: a real HTTP request (HttpClient) made synchronously (file:// read from disk), hosts mapped by GAME_HOST_MAP: a headless version for the game's scripts.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            // Unlike Unity's WWW, which starts the request in the background, this stub runs the
            // whole request here and blocks the caller until it ends. isDone is therefore true and
            // keepWaiting false from the moment the object exists.
            Send(url, postData, headers);
        }

        public string url { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public byte[] bytes => _bytes;
        public string text => Encoding.UTF8.GetString(_bytes);
        public string error => _error;

        /// <summary>A blank texture (no image decoding here).</summary>
        public Texture2D texture => _texture ??= new Texture2D(2, 2) { name = url };

        /// <summary>
        /// This Dispose does nothing, whereas Unity's Dispose aborts a request that is still
        /// running and releases it. Here every request has already finished inside the constructor.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            // Unity's form encoding: spaces as '+', other reserved bytes as %xx.
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>Applies GAME_HOST_MAP (host=address:port, comma separated); a mapped https address becomes plain http.</summary>
        internal static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return url;
            foreach (string entry in map.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string host = entry.Substring(0, eq).Trim();
                string target = entry.Substring(eq + 1).Trim();
                if (!string.Equals(host, uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                return "http://" + target + uri.PathAndQuery;
            }
            return url;
        }

        private void Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = new Uri(url).LocalPath;
                if (System.IO.File.Exists(path)) _bytes = System.IO.File.ReadAllBytes(path);
                else _error = "Cannot read file " + path;
                return;
            }
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, MapUrl(url));
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = _client.Send(request))
                {
                    _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    int code = (int)response.StatusCode;
                    if (code < 200 || code > 299) _error = code + " " + response.ReasonPhrase;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException e)
            {
                _error = "Request timeout: " + e.Message;
            }
            catch (HttpRequestException e)
            {
                _error = "Cannot connect to destination host: " + e.Message;
            }
            catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is NotSupportedException)
            {
                _error = "Malformed URL: " + e.Message;
            }
        }
    }
}
