/*
 * Classes whose public field names match the keys of a JSON feed of posts and users, so that
 * JsonUtility can fill them by name. Tweet nests a Retweet, and TwitterUser nests a Tweet. The
 * base class data keeps the raw created_at text and splits it into a Twitter_DateTime through
 * FormatCreationTime.
 */
using UnityEngine;

namespace Code.Scripts.Twitter
{
    /// <summary>
    /// FormatCreationTime fills these fields from created_at; no JSON keys set them.
    /// </summary>
    [System.Serializable]
    public class Twitter_DateTime
    {
        public int Second;
        public int Minute;
        public int Hour;
        public string Offset;
        public int Day;
        public string Weekday;
        public string Month;
        public int Year;
    }

    public class data
    {
        public string created_at;
        public Twitter_DateTime FormatedDateTime;
        public string id;
        public string lang;

        /// <summary>
        /// Splits on spaces and colons, so a value laid out as "weekday month day hh:mm:ss offset
        /// year" gives eight tokens in that order. Too few tokens throw IndexOutOfRangeException
        /// and a non-numeric token throws FormatException. FormatedDateTime is written into but not
        /// created here, so it must already exist.
        /// </summary>
        public void FormatCreationTime()
        {
            string[] TimeInfo = created_at.Split(new char[] {' ', ':'});
            FormatedDateTime.Weekday = TimeInfo[0];
            FormatedDateTime.Month = TimeInfo[1];
            FormatedDateTime.Day = int.Parse(TimeInfo[2]);
            FormatedDateTime.Hour = int.Parse(TimeInfo[3]);
            FormatedDateTime.Minute = int.Parse(TimeInfo[4]);
            FormatedDateTime.Second = int.Parse(TimeInfo[5]);
            FormatedDateTime.Offset = TimeInfo[6];
            FormatedDateTime.Year = int.Parse(TimeInfo[7]);
        }
    }

    public class classTweetBase : data
    {
        public string text;
        public string source;
        public string in_reply_to_status_id;
        public string in_reply_to_user_id;
        public string in_reply_to_screen_name;

        public TwitterUser user;
        public string geo;
        public string coordinates;
        public string place;
        public string contributors;
        public bool is_quote_status;
        public int retweet_count;
        public int favorite_count;
        public bool retweeted;
        public bool favourited;
    }

    [System.Serializable]
    public class Tweet : classTweetBase
    {
        /// <summary>
        /// GetTweetsFromString formats this nested item only when its created_at is not null.
        /// </summary>
        public Retweet retweeted_status;
    }

    [System.Serializable]
    public class Retweet : classTweetBase
    {
    }

    [System.Serializable]
    public class something
    {
        /// <summary>
        /// Wraps the array in an object because JsonUtility cannot parse a top-level JSON array.
        /// </summary>
        public TwitterUser[] users;
    }

    [System.Serializable]
    public class TwitterUser : data
    {
        public string screen_name;
        public string name;
        public string profile_location;
        public string description;
        public string url;
        public int followers_count;
        public int friends_count;
        public int favourites_count;
        public string utc_offset;
        public string time_zone;
        public bool geo_enabled;
        public bool verified;
        public int statuses_count;
        public Tweet status;
        public string profile_background_color;
        public string profile_image_url;
        public string profile_banner_url;
    }
}
