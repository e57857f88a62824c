/*
 * Wraps Unity's Social API and the Google Play Games saved-game client behind static calls.
 * Achievement IDs go through Tags.Android_Achievements_Mapper: from game IDs to platform IDs when
 * reporting, and back when loading. Social calls are run through
 * PlayGamesHelperObject.RunOnGameThread, and exceptions they raise are sent to ErrorReporter.I and
 * logged. Saved-game calls go straight to PlayGamesPlatform.Instance.SavedGame and report through
 * the caller's callbacks.
 */
using System;
using System.Linq;
using Assets.Scripts.Utils;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class SocialFacade
{
    public static void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
    {
        // An ID with no mapping is logged and then passed to the platform unchanged.
        if (Tags.Android_Achievements_Mapper.ContainsKey(achievementID))
        {
            achievementID = Tags.Android_Achievements_Mapper[achievementID];
        }
        else
        {
            Debug.Log("No android achievement mapper for: " + achievementID);
        }
        // This try wraps only the RunOnGameThread call. It catches an exception from the lambda
        // only if the lambda runs during that call.
        try
        {
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                Social.Active.ReportProgress(achievementID, progress, callback);
            });
        }
        catch (Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
            Debug.Log(e.Message + ": " + achievementID);
        }
    }

    public static void LoadAchievements(Action<IAchievement[]> callback)
    {
        try
        {
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                Social.LoadAchievements((achievements) =>
                {
                    for (int i = 0; i < achievements.Length; i++)
                    {
                        // Reverse lookup by value: a mapper entry from A to B turns platform ID B
                        // back into A. A platform ID with no entry gets the default pair's key,
                        // which is null.
                        achievements[i].id = Tags.Android_Achievements_Mapper.FirstOrDefault(x => x.Value == achievements[i].id).Key;
                    }
                    callback(achievements);
                });
            });
        }
        catch (Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
            Debug.Log(e.Message);
        }
    }

    public static void Authenticate(System.Action<bool> callback)
    {
        // In both early returns the callback is never invoked, so a caller waiting on it gets no
        // answer.
        if (Social.localUser == null)
            return;
        if (Social.localUser.authenticated)
            return;
        try
        {
            PlayGamesHelperObject.RunOnGameThread(() =>
            {
                Social.Active.Authenticate(Social.localUser, callback);
            });
        }
        catch (Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
            Debug.Log(e.Message);
        }
    }

    public static bool IsAuthenticated()
    {
        if (Social.Active == null)
            return false;
        if (Social.Active.localUser == null)
            return false;
        // Returns false when the active platform or its local user is null, or when reading the
        // flag throws.
        bool result = false;
        try
        {
            result = Social.Active.localUser.authenticated;
        }
        catch (Exception e)
        {
            ErrorReporter.I.SendReport(e.Message, e.StackTrace);
            Debug.Log(e.Message);
        }
        return result;
    }

    public static void OpenSavedGame(System.Action<SavedGameRequestStatus, ISavedGameMetadata> onSaveOpened,string filename)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // On a conflict, the version with the longest playtime is kept. Data may come from the
        // local cache or the network.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, onSaveOpened);
    }

    public static void LoadGameData(ISavedGameMetadata game, System.Action<SavedGameRequestStatus, byte[]> OnSavedGameDataRead)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
    }

    public static void SaveGame(ISavedGameMetadata game, byte[] savedData, System.Action<SavedGameRequestStatus, ISavedGameMetadata> OnSavedGameWritten)
    {
        // Either null check reports the problem and returns without calling OnSavedGameWritten.
        if (game == null)
        {
            ErrorReporter.I.SendReport("SocialFacade.SaveSgame", "game is null");
            return;
        }
        if (savedData == null)
        {
            ErrorReporter.I.SendReport("SocialFacade.SaveSgame", "savedData is null");
            return;
        }
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        var u = new SavedGameMetadataUpdate.Builder();
        // Only the description changes in the metadata; it is stamped with the local time of the
        // save.
        u = u.WithUpdatedDescription("Saved game at " + DateTime.Now);
        SavedGameMetadataUpdate updatedMetadata = u.Build();
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
    }

    public static void DeleteSavedGame(string filename, System.Action<SavedGameRequestStatus, ISavedGameMetadata> OnDeleteSavedGame)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Opens the named save with the same source and conflict settings as OpenSavedGame and
        // hands the result to OnDeleteSavedGame. Whatever happens next is up to that callback.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork,
            ConflictResolutionStrategy.UseLongestPlaytime, OnDeleteSavedGame); 
    }
}
