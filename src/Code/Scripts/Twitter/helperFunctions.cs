/*
 * Static helpers that download an image into a Texture2D and split a run of concatenated post
 * objects into Tweet instances.
 */
using UnityEngine;

namespace Code.Scripts.Twitter
{
    public class helperFunctions
    {
        public static Texture2D GetTextureFromImageURL(string url)
        {
            WWW www = new WWW(url);

            while (!www.isDone)
            {
                Debug.Log("Downloading image...");
            }

            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Avatar downloaded");
            }

            var texture = www.texture;
            www.Dispose();
            return texture;
        }

        public static Tweet[] GetTweetsFromString(string input)
        {
            // Splitting on a comma followed by the opening of the next object strips that prefix
            // from each later piece, so the loop puts "{\"created_at\"" back on any piece that
            // lacks it.
            string[] stringFromGET = {",{\"created_at\""};

            string[] TweetStringArray = input.Split(stringFromGET, System.StringSplitOptions.None);

            var tweets = new Tweet[TweetStringArray.Length];

            for (int i = 0; i < TweetStringArray.Length; i++)
            {
                if (!TweetStringArray[i].StartsWith("{\"created_at\""))
                {
                    TweetStringArray[i] = ("{\"created_at\"" + TweetStringArray[i]);
                }
                // If a piece fails to parse or format, its slot stays null and the full input is
                // logged, so the result may contain null entries.
                try
                {
                    tweets[i] = JsonUtility.FromJson<Tweet>(TweetStringArray[i]);
                    tweets[i].FormatCreationTime();

                    if (tweets[i].retweeted_status.created_at != null)
                    {
                        tweets[i].retweeted_status.FormatCreationTime();
                    }
                }
                catch
                {
                    Debug.Log("JSON failed in reading tweet");
                    Debug.Log(input);
                }
            }

            return tweets;
        }
    }
}
