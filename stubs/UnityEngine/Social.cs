// Stands in for UnityEngine.Social and SocialPlatforms.ILocalUser: no sign-in service, so nobody is authenticated.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated => false;
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>
        /// Unity opens the platform's leaderboard UI; this stub only logs the call.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            Engine.LogLines.Add("Social.ShowLeaderboardUI");
        }

        public static void ShowAchievementsUI()
        {
            Engine.LogLines.Add("Social.ShowAchievementsUI");
        }
    }
}
