// Stand-in for Twity (Oauth, Client): a local Twitter service. The PIN flow gives tokens derived from the keys and
// the PIN; accounts, uploaded media and posted statuses are kept in twitter.json in the data folder.
// The callback delegates (TwitterCallback, TwitterAuthenticationCallback) are declared in the game's assembly
// (src/Twity), which this one cannot reference; the parameters take Action of the same shape, so the game's
// method groups bind unchanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Twity
{
    public class Oauth
    {
        static Oauth()
        {
            StandIn.Engine.Resetting += () =>
            {
                consumerKey = consumerSecret = accessToken = accessTokenSecret = requestToken = authorizeURL = null;
            };
        }

        public static string consumerKey { get; set; }
        public static string consumerSecret { get; set; }
        public static string accessToken { get; set; }
        public static string accessTokenSecret { get; set; }
        public static string requestToken { get; set; }
        public static string authorizeURL { get; set; }
    }

    public class Client
    {
        private const string AuthorizeAddress = "https://api.twitter.com/oauth/authorize?oauth_token=";

        static Client()
        {
            StandIn.Engine.Resetting += () => screenName = null;
        }

        public static string screenName { get; set; }

        public static IEnumerator GenerateRequestToken(Action<bool> callback)
        {
            yield return null;
            // The request token is derived locally from the consumer key and secret, with no
            // network call, so the same keys always give the same token; Twity requests it from
            // Twitter.
            Oauth.requestToken = Derive("request", Oauth.consumerKey, Oauth.consumerSecret);
            Oauth.authorizeURL = AuthorizeAddress + Oauth.requestToken;
            callback(true);
        }

        // Exchanges the PIN shown on the authorize page (with the pending request token) for the account's tokens.
        public static IEnumerator GenerateAccessToken(string pin, Action<bool> callback)
        {
            yield return null;
            if (string.IsNullOrEmpty(pin) || string.IsNullOrEmpty(Oauth.requestToken))
            {
                callback(false);
                yield break;
            }
            // Any non-empty PIN is accepted, and the tokens and the screen name are derived from
            // it; Twitter itself turns away a PIN it did not issue for the pending request token.
            Oauth.accessToken = Derive("access", Oauth.consumerKey, pin);
            Oauth.accessTokenSecret = Derive("secret", Oauth.consumerSecret, pin);
            Oauth.requestToken = null;
            screenName = "user" + pin;
            JsonObject store = Load();
            store["accounts"].AsObject()[Oauth.accessToken] = new JsonObject
            {
                ["secret"] = Oauth.accessTokenSecret,
                ["screen_name"] = screenName
            };
            Save(store);
            callback(true);
        }

        public static IEnumerator Post(string APIPath, Dictionary<string, string> APIParams, Action<bool, string> callback)
        {
            yield return null;
            // Nothing is sent over the network: the access token is checked against the accounts
            // kept in twitter.json, and only media/upload and statuses/update are served, with
            // every other path answered by an error. Twity instead sends the signed request to
            // Twitter for whatever API path it is given.
            JsonObject store = Load();
            JsonObject account = store["accounts"][Oauth.accessToken ?? ""] as JsonObject;
            string response;
            bool success = false;
            if (account == null || (string)account["secret"] != Oauth.accessTokenSecret)
            {
                response = Error(89, "Invalid or expired token.");
            }
            else if (APIPath == "media/upload")
            {
                success = UploadMedia(store, APIParams, out response);
            }
            else if (APIPath == "statuses/update")
            {
                success = UpdateStatus(store, account, APIParams, out response);
            }
            else
            {
                response = Error(34, "Sorry, that page does not exist.");
            }
            if (success)
            {
                Save(store);
            }
            callback(success, response);
        }

        private static bool UploadMedia(JsonObject store, Dictionary<string, string> parameters, out string response)
        {
            byte[] media;
            try
            {
                if (parameters.TryGetValue("media_data", out string data))
                {
                    media = Convert.FromBase64String(data);
                }
                else if (parameters.TryGetValue("media", out string path))
                {
                    media = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, path));
                }
                else
                {
                    media = null;
                }
            }
            catch (Exception e) when (e is FormatException || e is IOException)
            {
                media = null;
            }
            if (media == null || media.Length == 0)
            {
                response = Error(38, "media parameter is missing.");
                return false;
            }
            long id = NextId(store);
            store["media"].AsObject()[id.ToString()] = new JsonObject { ["size"] = media.Length, ["media_data"] = Convert.ToBase64String(media) };
            response = new JsonObject { ["media_id"] = id, ["media_id_string"] = id.ToString(), ["size"] = media.Length }.ToJsonString();
            return true;
        }

        private static bool UpdateStatus(JsonObject store, JsonObject account, Dictionary<string, string> parameters, out string response)
        {
            parameters.TryGetValue("status", out string status);
            parameters.TryGetValue("media_ids", out string mediaList);
            string[] mediaIds = (mediaList ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (string.IsNullOrEmpty(status) && mediaIds.Length == 0)
            {
                response = Error(170, "Missing required parameter: status.");
                return false;
            }
            if (mediaIds.Any(m => !store["media"].AsObject().ContainsKey(m)))
            {
                response = Error(324, "The media_ids parameter is invalid.");
                return false;
            }
            long id = NextId(store);
            string name = (string)account["screen_name"];
            JsonArray media = new JsonArray(mediaIds.Select(m => (JsonNode)new JsonObject { ["id"] = long.Parse(m), ["id_str"] = m }).ToArray());
            store["statuses"].AsObject()[id.ToString()] = new JsonObject
            {
                ["text"] = status ?? "",
                ["media_ids"] = new JsonArray(mediaIds.Select(m => (JsonNode)m).ToArray()),
                ["screen_name"] = name
            };
            response = new JsonObject
            {
                ["id"] = id,
                ["id_str"] = id.ToString(),
                ["text"] = status ?? "",
                ["user"] = new JsonObject { ["screen_name"] = name },
                ["entities"] = new JsonObject { ["media"] = media }
            }.ToJsonString();
            return true;
        }

        private static long NextId(JsonObject store)
        {
            long id = (long)store["next_id"];
            store["next_id"] = id + 1;
            return id;
        }

        private static string Error(int code, string message)
        {
            return new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["message"] = message }) }.ToJsonString();
        }

        private static string Derive(string kind, string key, string value)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(kind + "\n" + key + "\n" + value));
            return Convert.ToHexString(hash, 0, 20).ToLowerInvariant();
        }

        private static string StorePath => Path.Combine(Application.persistentDataPath, "twitter.json");

        private static JsonObject Load()
        {
            JsonObject store = File.Exists(StorePath) ? JsonNode.Parse(File.ReadAllText(StorePath)).AsObject() : new JsonObject();
            store["next_id"] ??= 1L;
            store["accounts"] ??= new JsonObject();
            store["media"] ??= new JsonObject();
            store["statuses"] ??= new JsonObject();
            return store;
        }

        private static void Save(JsonObject store)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StorePath, store.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
