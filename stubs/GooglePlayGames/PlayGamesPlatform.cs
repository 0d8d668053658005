// Stand-in for Google Play Games for Unity (GooglePlayGames): no Play Games service is reached.
// Activated, it is the Social platform; it keeps the scores reported per board, as Local does.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;

        /// <summary>The device's platform; the host makes a new one for a new device.</summary>
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
}
