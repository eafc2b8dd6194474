// Stands in for Google Play Games' PlayGamesPlatform: sign-in succeeds when asked and signs a local
// user in (no user is signed in until then); the leaderboard UI prints that it opened; saved games
// live in local files (see SavedGame.cs).
using System;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly ISavedGameClient savedGame = new LocalSavedGameClient();

        public static PlayGamesPlatform Instance { get { return instance; } }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame { get { return savedGame; } }

        public bool IsAuthenticated() { return user.authenticated; }

        public void SignOut() { user.authenticated = false; }

        public void ShowLeaderboardUI() { Console.WriteLine("Google Play Games: leaderboard UI opened"); }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
