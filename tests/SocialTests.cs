using System.Linq;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Xunit;

public class SocialTests : GameTest
{
    [Fact]
    public void AchievementsReachThePlatformAndTheMenuShowsThem()
    {
        PlayGamesPlatform.Instance.SignOut();
        GameHost.Start();
        Assert.False(SocialFacade.IsAuthenticated());
        Host("wait 3");
        Assert.True(SocialFacade.IsAuthenticated());

        Settings.Data.PlayerProfile.UnlockAchievement("ACH_MUTANT");
        Settings.Data.PlayerProfile.ProgressAchievement("ACH_KAMIKAZE", "Collisions", 1, 4, true, true);
        IAchievement[] loaded = null;
        SocialFacade.LoadAchievements(list => loaded = list);
        Assert.Equal(100.0, loaded.Single(a => a.id == "ACH_MUTANT").percentCompleted);
        Assert.Equal(25.0, loaded.Single(a => a.id == "ACH_KAMIKAZE").percentCompleted);

        Host("click AchievementsButton", "wait 0.5", "click PlatformAchievementsButton");
        Assert.Equal(new[] { "CgkIgame_ach_kamikaze", "CgkIgame_ach_mutant" },
            PlayGamesPlatform.Instance.ShownAchievements.Select(a => a.id).OrderBy(id => id));
    }
}
