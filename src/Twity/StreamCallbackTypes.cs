namespace Twity
{
    /// <summary>
    /// Handlers get the raw response text, and messageType says how to read it.
    /// </summary>
    public delegate void TwitterStreamCallback(string response, StreamMessageType messageType);

    /// <summary>
    /// Members are numbered in declaration order, so inserting one renumbers every member after it.
    /// </summary>
    public enum StreamMessageType
    {
        Tweet,                   //Callback invoked when a newly published tweet is parsed from the stream
        StatusDeletionNotice,    //Callback invoked when a "Delete" event is parsed from the stream
        LocationDeletionNotice,  //Callback invoked when a "Location Delete" event is parsed from the stream
        LimitNotice,             //Callback invoked when a "Limit" event is parsed from the stream
        WithheldContentNotice,   //Callback invoked when a "Status Withheld" event is parsed from the stream
        DisconnectMessage,       //Callback invoked when a "Disconnect" event is parsed from the stream
        StallWarning,            //Callback invoked when a "Stall Warning" event is parsed from the stream
        FriendsList,             //Callback containing a list of the user's friends
        FriendsListStr,          //Callback containing a list of the user's friends as strings
        DirectMessage,           //Callback invoked when a "Direct Message" event is parsed from the stream
        StreamEvent,             //Callback invoked when a user-related event is parsed from the stream
        /// <summary>
        /// None is the last member, so any type added later goes before it.
        /// </summary>
        None
    }

    public enum StreamType
    {
        PublicFilter, //provides access to public Tweets via keyword matching, user/mention matching and location queries
        PublicSample, //provides access to a low-latency 1% sampling of the stream of public Tweets
        User, //provides access to event streams of the authenticated Twitter user's home timeline and connections
        Site //provides access to site streams for multiple user's public and protected Tweets and Twitter events streams
    }
}
