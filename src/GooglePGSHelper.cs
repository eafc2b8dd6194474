using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

/// <summary>
/// Google Play Games: sign-in, and the player's rank kept in a saved game. A leaderboard or a save
/// asked for before sign-in is done once the player signs in from a button.
/// </summary>
public static class GooglePGSHelper
{
    public static bool ShowLeaderboardAfterLogin;
    public static bool SaveAfterLogin;

    const string saveName = "rank";

    public static void Initialise()
    {
        PlayGamesPlatform.Activate();

        if (Application.platform == RuntimePlatform.Android)
            GPsignIn(false);
    }

    /// <summary>
    /// Only a sign-in from a button touches the UI; one made while a scene starts would find it
    /// not yet set up.
    /// </summary>
    public static void GPsignIn(bool fromButton)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (fromButton)
                SignedIn(success);
        });
    }

    static void SignedIn(bool success)
    {
        UIManager uiManager = ObjectFinder.GetUIManager();
        uiManager.ShowSignInButton(!success);
        if (!success)
            return;

        if (ShowLeaderboardAfterLogin)
        {
            ShowLeaderboardAfterLogin = false;
            Social.ShowLeaderboardUI();
        }

        // The cloud rank is loaded at every sign-in, and written back only when a save was asked.
        CloudSynchronise(!SaveAfterLogin);
        SaveAfterLogin = false;

        uiManager.GoToDefaultScreen();
    }

    public static void GPsignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        ObjectFinder.GetUIManager().ShowSignInButton(true);
    }

    /// <summary>
    /// A higher rank in the cloud raises the local one (CrystalsManager.ReadCloudData); unless
    /// loadOnly, the local rank is then written to the cloud.
    /// </summary>
    public static void CloudSynchronise(bool loadOnly)
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
            return;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            if (status != SavedGameRequestStatus.Success)
                return;

            savedGameClient.ReadBinaryData(game, (SavedGameRequestStatus readStatus, byte[] data) =>
            {
                if (readStatus == SavedGameRequestStatus.Success && data.Length > 0)
                    CrystalsManager.ReadCloudData(Encoding.UTF8.GetString(data));

                if (!loadOnly)
                    savedGameClient.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(), Encoding.UTF8.GetBytes(CrystalsManager.CreateCloudData()), (SavedGameRequestStatus commitStatus, ISavedGameMetadata savedGame) => { });
            });
        });
    }
}
