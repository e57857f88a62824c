/*
 * Checks the social layer against the Google Play Games platform: sign-in when the game starts,
 * achievement progress as the platform reports it, the platform achievement list opened from the
 * menu, a saved-game round trip, and a language setting that turns on rich-text wrapping. The
 * tests read each callback's result on the line after the SocialFacade call. They therefore depend
 * on those callbacks having run before the call returns.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class SocialTests : GameTest
{
    [Fact]
    public void AchievementsReachThePlatformAndTheMenuShowsThem()
    {
        // Signing out first makes the check before the 3 s wait meaningful, because authentication
        // then has to happen during start-up.
        PlayGamesPlatform.Instance.SignOut();
        GameHost.Start();
        Assert.False(SocialFacade.IsAuthenticated());
        Host("wait 3");
        Assert.True(SocialFacade.IsAuthenticated());

        Settings.Data.PlayerProfile.UnlockAchievement("ACH_MUTANT");
        // Progress of 1 out of 4 reads back as 25 percent, and an unlocked achievement reads back
        // as 100.
        Settings.Data.PlayerProfile.ProgressAchievement("ACH_KAMIKAZE", "Collisions", 1, 4, true, true);
        IAchievement[] loaded = null;
        SocialFacade.LoadAchievements(list => loaded = list);
        Assert.Equal(100.0, loaded.Single(a => a.id == "ACH_MUTANT").percentCompleted);
        Assert.Equal(25.0, loaded.Single(a => a.id == "ACH_KAMIKAZE").percentCompleted);

        Host("click AchievementsButton", "wait 0.5", "click PlatformAchievementsButton");
        // The ids are sorted so the check does not depend on the order in which the platform shows
        // the achievements.
        Assert.Equal(new[] { "CgkIgame_ach_kamikaze", "CgkIgame_ach_mutant" },
            PlayGamesPlatform.Instance.ShownAchievements.Select(a => a.id).OrderBy(id => id));
    }

    [Fact]
    public void SavedGameIsReadBackFromTheCloud()
    {
        byte[] data = { 1, 2, 3, 250 };
        ISavedGameMetadata opened = null, written = null, reopened = null;
        byte[] read = null;
        // Each call uses the metadata that the previous callback stored. The open, save, reopen,
        // load chain therefore works only if every callback has fired before the next line runs.
        SocialFacade.OpenSavedGame((status, meta) => opened = meta, "shelter");
        SocialFacade.SaveGame(opened, data, (status, meta) => written = meta);
        SocialFacade.OpenSavedGame((status, meta) => reopened = meta, "shelter");
        SocialFacade.LoadGameData(reopened, (status, bytes) => read = bytes);

        Assert.NotNull(written);
        Assert.Equal(data, read);
        Assert.StartsWith("Saved game at ", reopened.Description);
    }

    [Fact]
    public void AWordwrappingLanguageWrapsRichTextLabelsAfterASceneLoad()
    {
        string language = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "ZH.json");
        // Writes a temporary language file with wordwrap enabled; the finally block deletes it
        // even if an assertion fails.
        File.WriteAllText(language, "{ \"lang_zh\": \"Chinese\", \"language_wordwrap\": \"true\" }");
        try
        {
            GameHost.Start();
            Action menu = Engine.SceneBuilders["main_menu"];
            // Wraps the main_menu builder so that every build of that scene runs the original and
            // then adds a rich-text label for the test to inspect.
            Engine.SceneBuilders["main_menu"] = () => { menu(); new GameObject("RichText").AddComponent<dfRichTextLabel>(); };
            Host("wait 3");
            Assert.False(Find<dfRichTextLabel>("RichText").ForceWordwrap);

            Host("click SettingsButton", "wait 0.5", "click NextLanguageButton", "click ApplyButton", "wait 2");
            Assert.Equal("ZH", Settings.Data.CurrentLanguageCode);
            Assert.True(Find<dfRichTextLabel>("RichText").ForceWordwrap);
        }
        finally
        {
            File.Delete(language);
        }
    }
}
