// Stands in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): each saved game
// is a local file beside the PlayerPrefs file, named CloudSave-<name>.dat; only a signed-in user
// can open one.
using System;
using System.IO;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    class LocalSavedGame : ISavedGameMetadata
    {
        public string Filename { get; set; }

        public string Path { get { return UnityEngine.PlayerPrefs.Beside("CloudSave-" + Filename + ".dat"); } }
    }

    class LocalSavedGameClient : ISavedGameClient
    {
        /// <summary>
        /// The callback runs before this method returns, unlike the plugin, which answers later,
        /// and source and resolutionStrategy are ignored.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
                callback(SavedGameRequestStatus.Success, new LocalSavedGame { Filename = filename });
            else
                callback(SavedGameRequestStatus.AuthenticationError, null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            string path = ((LocalSavedGame)metadata).Path;
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        /// <summary>
        /// updateForMetadata is ignored, unlike the plugin, which applies it to the saved game's
        /// metadata.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            File.WriteAllBytes(((LocalSavedGame)metadata).Path, updatedBinaryData);
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
