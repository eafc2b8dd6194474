// Stands in for UnityEngine.Social and the UnityEngine.SocialPlatforms interfaces: the active social
// platform (the one that activated itself, here Google Play Games), its local user and leaderboard UI.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
