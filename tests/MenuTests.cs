/*
 * Main-menu tests boot to the menu and then script it through host commands (click, key, wait,
 * screen). They check the session data, the saved settings and profile, and which panels are
 * visible. The flows covered are choosing a mode and difficulty, starting a level, applying,
 * rejecting and resetting settings, statistics and achievements, credits, and Escape.
 */
using Assets.GUI.MainMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    private static string BootToMenu()
    {
        GameHost.Start();
        // Three seconds of host waiting take the boot through loading into the main menu; the
        // screen dump is returned for callers that want it.
        return Host("wait 3", "screen");
    }

    private static string Value(string panel, string row)
    {
        // Each stats row holds a child named Value whose Text is read; a missing panel or row
        // throws a NullReferenceException instead of failing an assert.
        return GameObject.Find(panel).transform.Find(row + "/Value").GetComponent<Text>().text;
    }

    [Fact]
    public void PickingAGameModeShowsItAndGoesBackToNormal()
    {
        BootToMenu();
        // Hard is picked and then left through DifficultyBackButton, so the asserts below require
        // that picking Scavenge afterwards leaves the difficulty at NORMAL.
        Host("click NewGameButton", "wait 0.5", "click SurvivalModeButton", "wait 0.5", "click HardButton", "click DifficultyBackButton", "wait 0.5", "click ScavengeModeButton", "wait 0.5");

        Assert.Equal(EGameType.SCAVENGE, GameSessionData.Instance.Setup.GameType);
        Assert.Equal(EGameDifficulty.NORMAL, GameSessionData.Instance.Difficulty);
        string screen = Host("screen");
        Assert.Contains("ModeTitle: Scavenge", screen);
        Assert.Contains("ModeDescription: Grab what you can before the bomb falls.", screen);
        Assert.Equal("10 s", Value("ScavengeStats", "PrepTime"));
        // GameObject.Find returns only active objects, so the survival stats panel must not be
        // active while Scavenge is shown.
        Assert.Null(GameObject.Find("SurvivalStats"));
    }

    [Fact]
    public void DifficultyButtonsShowTheirFigures()
    {
        BootToMenu();
        Host("click NewGameButton", "wait 0.5", "click SurvivalModeButton", "wait 0.5", "click EasyButton");
        Assert.Equal("6 - 8", Value("SurvivalStats", "FoodCollected"));
        Assert.Equal("4", Value("SurvivalStats", "FamilyMembers"));
        Host("click HardButton");
        Assert.Equal("1 - 3", Value("SurvivalStats", "FoodCollected"));
        Assert.Equal("High", Value("SurvivalStats", "TroubleChance"));
        Assert.Equal(Color.red, GameObject.Find("HardButton/Label").GetComponent<Text>().color);
    }

    [Fact]
    public void StartGoesToTheModesLevelWithTheSession()
    {
        BootToMenu();
        // Six seconds of waiting cover the level load after StartButton.
        Host("click NewGameButton", "wait 0.5", "click SurvivalModeButton", "wait 0.5", "click EasyButton", "click StartButton", "wait 6");

        Assert.Equal("level_survival", SceneManager.GetActiveScene().name);
        GameSessionData data = GameSessionData.Instance;
        Assert.Equal(EGameDifficulty.EASY, data.Difficulty);
        Assert.Equal("Events/Custom", data.CustomEventsPath);
        // The rolled food must lie in the 6 to 8 range that the Easy panel showed; with equal
        // bounds the family count must be exactly 3.
        Assert.InRange(data.FoodCollected, 6, 8);
        Assert.InRange(data.FamilyMembersCollected, 3, 3);
    }

    [Fact]
    public void SettingsApplyRejectAndReset()
    {
        BootToMenu();
        Host("click SettingsButton", "wait 0.5");
        // The slider is set on its component directly instead of through a host command.
        GameObject.Find("SliderSfx").GetComponent<Slider>().value = 0.25f;
        Host("click SkipIntroToggle", "click ApplyButton", "wait 2");
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);

        // A restart of the program keeps the applied settings.
        Engine.Reset();
        // The fresh SettingsData must read back the applied values, not the defaults that Reset
        // restores later (1 and false).
        Settings.Data = new SettingsData();
        Assert.Equal(0.25f, Settings.Data.VolumeSfx);
        Assert.True(Settings.Data.SkipIntro);

        BootToMenu();
        Host("click SettingsButton", "wait 0.5");
        GameObject.Find("SliderSfx").GetComponent<Slider>().value = 0.9f;
        Host("click RejectButton");
        // Reject returns the slider to the last applied 0.25, not the 0.9 just set.
        Assert.Equal(0.25f, GameObject.Find("SliderSfx").GetComponent<Slider>().value);
        Host("click ResetButton", "wait 2");
        // Reset restores the defaults: full sound-effect volume, and the intro no longer skipped.
        Assert.Equal(1f, Settings.Data.VolumeSfx);
        Assert.False(Settings.Data.SkipIntro);
    }

    [Fact]
    public void StatisticsShowRecordsAndAchievements()
    {
        // The profile is seeded before boot, so the statistics screen must read it when it opens.
        Settings.Data.PlayerProfile.AddRecord("HungerPerished", 2);
        Settings.Data.PlayerProfile.UnlockAchievement("ACH_MUTANT");
        BootToMenu();
        Host("click AchievementsButton", "wait 0.5");

        Assert.Contains("Died of hunger: 2", Host("screen"));
        Assert.Equal("achiev_mutant", GameObject.Find("Mutant").transform.Find("Icon").GetComponent<Image>().sprite.name);
        // A locked achievement shows the shared blocked icon instead of its own.
        Assert.Equal("achiev_blocked", GameObject.Find("Kamikaze").transform.Find("Icon").GetComponent<Image>().sprite.name);
        ScrollRect scroll = GameObject.Find("AchievementScroll").GetComponent<ScrollRect>();
        Host("click ScrollDownButton", "wait 1");
        // One press of the scroll button followed by a second of waiting must leave the scroll at
        // exactly 0.5.
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void CreditsHideTheButtonsAndBackShowsThem()
    {
        BootToMenu();
        string credits = Host("click CreditsButton", "wait 0.5", "screen");
        Assert.DoesNotContain("NewGameButton", credits);
        Assert.Contains("CreditsText: CREDITS", credits);
        // The screen dump lists CreditsText without its color tags, while the Text components keep
        // them: red for the text and black for its shadow copy.
        Assert.StartsWith("<color=red>CREDITS</color>\n", Find<Text>("CreditsText").text);
        Assert.StartsWith("<color=black>CREDITS</color>\n", Find<Text>("CreditsTextShadow").text);
        // Escape from the credits brings the menu buttons back.
        Assert.Contains("[button NewGameButton]", Host("key Escape", "wait 0.5", "screen"));
    }

    [Fact]
    public void EscapeGoesBackAndQuitsFromTheTopMenu()
    {
        BootToMenu();
        Host("click NewGameButton", "wait 0.5", "key Escape", "wait 0.5");
        Assert.Contains("[button NewGameButton]", Host("screen"));
        // Escape from a submenu only goes back; the quit request comes from the top menu after a
        // four-second wait.
        Assert.False(Application.QuitRequested);
        Host("key Escape", "wait 4");
        Assert.True(Application.QuitRequested);
        // A fresh PlayerProfile reads the stored record, so quitting must have saved a playtime
        // above zero.
        Assert.True(new PlayerProfile().GetRecord<float>("Playtime") > 0f);
    }
}
