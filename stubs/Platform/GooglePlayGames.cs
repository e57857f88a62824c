// Stand-in for the Google Play games plug-in: the platform signs in locally and keeps the achievements'
// progress and the saved games in the data folder (Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly LocalUser _user = new LocalUser();

        public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }

        public ISavedGameClient SavedGame { get { return new LocalSavedGameClient(); } }
        public ILocalUser localUser { get { return _user; } }

        /// <summary>Achievements shown by the last ShowAchievementsUI.</summary>
        public IAchievement[] ShownAchievements { get; private set; }

        private static string Folder
        {
            get
            {
                string dir = Path.Combine(Application.persistentDataPath, "platform");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private static string AchievementsFile { get { return Path.Combine(Folder, "achievements.txt"); } }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            // Sign-in always succeeds at once, with no account or network, unlike the plug-in,
            // which signs in through Google Play services and can fail.
            _user.SignedIn = true;
            callback?.Invoke(true);
        }

        public void SignOut() { _user.SignedIn = false; }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!_user.SignedIn)
            {
                callback?.Invoke(false);
                return;
            }
            // Progress goes to a local tab-separated file rather than to the Google Play servers,
            // and a lower value never replaces a higher one already stored.
            Dictionary<string, double> all = ReadAchievements();
            all.TryGetValue(achievementID, out double old);
            all[achievementID] = Math.Max(old, progress);
            File.WriteAllLines(AchievementsFile, all.Select(kv => kv.Key + "\t" + kv.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            callback?.Invoke(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(_user.SignedIn ? ReadAchievements().Select(kv => (IAchievement)new Achievement { id = kv.Key, percentCompleted = kv.Value }).ToArray() : new IAchievement[0]);
        }

        /// <summary>
        /// The plug-in opens its own achievements screen, but this stub only logs each achievement
        /// and keeps the list in ShownAchievements.
        /// </summary>
        public void ShowAchievementsUI()
        {
            LoadAchievements(list =>
            {
                ShownAchievements = list;
                foreach (IAchievement a in list)
                    Debug.Log("Achievement " + a.id + ": " + a.percentCompleted + "%");
            });
        }

        private static Dictionary<string, double> ReadAchievements()
        {
            var all = new Dictionary<string, double>();
            if (File.Exists(AchievementsFile))
                foreach (string line in File.ReadAllLines(AchievementsFile))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 2)
                        all[parts[0]] = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                }
            return all;
        }

        private class LocalUser : ILocalUser
        {
            public bool SignedIn;
            public bool authenticated { get { return SignedIn; } }
            public string userName { get { return Environment.UserName; } }
            public string id { get { return "local"; } }
        }

        private class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public bool completed { get { return percentCompleted >= 100.0; } }
        }

        private class LocalSavedGameClient : ISavedGameClient
        {
            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                // Saves are plain files in the data folder, with the description in a file beside
                // them; source and conflict strategy are ignored, unlike the plug-in, which works
                // with saves in the cloud.
                string path = Path.Combine(Folder, "save_" + filename);
                callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, Path = path, Description = File.Exists(path + ".txt") ? File.ReadAllText(path + ".txt") : string.Empty });
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                var meta = metadata as Metadata;
                if (meta == null)
                {
                    completedCallback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                completedCallback(SavedGameRequestStatus.Success, File.Exists(meta.Path) ? File.ReadAllBytes(meta.Path) : new byte[0]);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                var meta = metadata as Metadata;
                if (meta == null)
                {
                    callback(SavedGameRequestStatus.BadInputError, null);
                    return;
                }
                File.WriteAllBytes(meta.Path, updatedBinaryData);
                if (updateForMetadata.UpdatedDescription != null)
                {
                    meta.Description = updateForMetadata.UpdatedDescription;
                    File.WriteAllText(meta.Path + ".txt", meta.Description);
                }
                callback(SavedGameRequestStatus.Success, meta);
            }
        }

        private class Metadata : ISavedGameMetadata
        {
            public string Path;
            public string Filename { get; set; }
            public string Description { get; set; }
            public bool IsOpen { get { return true; } }
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    /// <summary>Runs work on the game's thread: here the game has one thread, so at once.</summary>
    public class PlayGamesHelperObject : MonoBehaviour
    {
        /// <summary>
        /// The plug-in queues the action to run on the main thread in a later frame, but this stub
        /// calls it at once on the caller's thread.
        /// </summary>
        public static void RunOnGameThread(Action action) { action(); }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork = 1, ReadNetworkOnly = 2 }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }

        public struct Builder
        {
            private string _description;
            public Builder WithUpdatedDescription(string description) { _description = description; return this; }
            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = _description }; }
        }
    }
}
