// Stand-in for Twity.DataModels.Core: the Tweet, user and media-upload models the game reads with JsonUtility.
using System;

namespace Twity.DataModels.Core
{
    [Serializable]
    public class TweetUser
    {
        public string screen_name;
    }

    [Serializable]
    public class Tweet
    {
        public string text;
        public TweetUser user;
    }

    [Serializable]
    public class UploadMedia
    {
        public long media_id;
    }
}
