/*
 * Drives the game through the test host, from the main menu into a survival or scavenge level, and
 * checks the pause menu. Escape and the pause button must freeze time and the GUI input. The
 * sliders must show and store the settings. Exit and the held Restart button must leave or reload
 * the level. The conclusion scene must play its jingle and show its ending. StartSurvival and
 * StartScavenge make the same menu clicks and differ only in the mode button, the final wait and
 * the expected scene. The conclusion theory skips the menu: it fills GameSessionData by hand and
 * sends the loader straight to the conclusion scene.
 */
using Assets.Scripts.GUI;
using RG_GameCamera.Input;
using RG_GameCamera.Input.Mobile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PauseTests : GameTest
{
    private static void StartSurvival()
    {
        GameHost.Start();
        // The final 6 s wait must cover the level load, since the scene name is asserted right
        // after it.
        Host("wait 3", "click NewGameButton", "wait 0.5", "click SurvivalModeButton", "wait 0.5", "click NormalButton", "click StartButton", "wait 6");
        Assert.Equal("level_survival", SceneManager.GetActiveScene().name);
    }

    private static void StartScavenge()
    {
        GameHost.Start();
        // Scavenge gets 7 s rather than 6 before its scene check.
        Host("wait 3", "click NewGameButton", "wait 0.5", "click ScavengeModeButton", "wait 0.5", "click NormalButton", "click StartButton", "wait 7");
        Assert.Equal("level_scavenge_house", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeOrThePauseButtonPausesTheLevelButNotWhileTheDayEnds()
    {
        StartSurvival();
        PauseMenuControl pause = Find<PauseMenuControl>("PauseMenuControl");
        Host("key Escape", "wait 0.5");
        // Time.time is read once the pause is in effect, so with timeScale at 0 the one-second
        // wait below must leave it unchanged.
        float time = Time.time;
        // NextButton belongs to the level behind the menu; the screen must still show Continue and
        // no FoodDad button, so the click did not reach the level.
        string screen = Host("click NextButton", "wait 1", "screen");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(time, Time.time);
        // The GUI's input manager is off while paused, and Escape again turns it back on with
        // timeScale 1.
        Assert.False(Find<dfInputManager>("GUI").enabled);
        Assert.Contains("[button ResumeButton] Continue", screen);
        Assert.DoesNotContain("[button FoodDad]", screen);

        Host("key Escape", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Find<dfInputManager>("GUI").enabled);
        Assert.DoesNotContain("ResumeButton", Host("screen"));

        Host("click PauseButton", "wait 0.5");
        Assert.True(pause.Paused);
        // After resuming, these clicks step through to ending the day, which DayEnding then
        // confirms.
        Host("click ResumeButton", "wait 0.5", "click NextButton", "click NextButton", "click ButtonYes", "click NextButton", "wait 0.2");
        Assert.True(Find<SurvivalControl>("SurvivalControl").DayEnding);
        // While the day ends, neither Escape nor the pause button may pause, so timeScale stays 1.
        Host("key Escape", "wait 0.3", "click PauseButton");
        Assert.False(pause.Paused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseSlidersShowTheSettingsAndApplyChangesThem()
    {
        StartScavenge();
        // A fresh profile shows both volumes at 1 and sensitivity at 0.5.
        string screen = Host("key Escape", "wait 0.5", "screen");
        Assert.Contains("[slider SliderSfx] 1", screen);
        Assert.Contains("[slider SliderMusic] 1", screen);
        Assert.Contains("[slider SliderSensitivity] 0.5", screen);
        // Pausing also stops the camera's third-person input and hides the mobile controls.
        Assert.True(Find<ThirdPersonInput>("GameCamera").Paused);
        Assert.False(Find<MobileControls>("MobileControls").GUIShown);

        Host("slide SliderSfx 0.25", "slide SliderMusic 0.5", "slide SliderSensitivity 0.8", "click ApplyButton");
        Assert.Equal(0.25f, SoundManager.Instance.SfxVolume);
        Assert.Equal(0.5f, SoundManager.Instance.MusicVolume);
        // Compared to four decimal places rather than exactly.
        Assert.Equal(0.8f, Find<ThirdPersonInput>("GameCamera").MouseInputMultiplier, 4);
        // A newly constructed SettingsData must also read 0.8, so the sensitivity reaches the
        // stored settings as well as the camera.
        Assert.Equal(0.8f, new SettingsData().ControlModeRotationSensitivity);
    }

    [Fact]
    public void ExitToMenuFadesOutToTheMainMenu()
    {
        StartSurvival();
        Host("key Escape", "wait 0.5", "click ExitButton", "wait 0.2");
        // Exiting restores normal time at once and starts the circle fade, while the level stays
        // active until the menu appears within 5 s.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(CircleFader.IsActive);
        Assert.Equal("level_survival", SceneManager.GetActiveScene().name);
        Assert.StartsWith("scene: main_menu", Host("wait 5", "screen"));
    }

    [Fact]
    public void HoldingRestartFillsItAndRestartsTheLevel()
    {
        StartScavenge();
        Host("hold RestartRadialButton", "wait 1.5", "release RestartRadialButton", "wait 0.5");
        // A 1.5 s hold released early leaves the radial partly filled, between 0.25 and 0.4,
        // without a restart.
        Assert.InRange(Find<dfRadialSprite>("RestartRadialButton").FillAmount, 0.25f, 0.4f);

        GameFlow first = Find<GameFlow>("GameFlow");
        Host("hold RestartRadialButton", "wait 3", "release RestartRadialButton", "wait 6");
        // A destroyed Unity object compares false, so this shows the reload replaced the old
        // GameFlow.
        Assert.False(first);
        Assert.Equal("level_scavenge_house", SceneManager.GetActiveScene().name);
        // The reloaded level's restart button starts empty.
        Assert.Equal(0f, Find<dfRadialSprite>("RestartRadialButton").FillAmount);
    }

    /// <summary>
    /// Each row gives the game type, whether the family lives, the jingle's name and the ending
    /// text; SCAVENGE is the only losing row.
    /// </summary>
    [Theory]
    [InlineData(EGameType.SURVIVAL, true, "JingleArmy", "Against all odds, the family survived the days in the shelter.")]
    [InlineData(EGameType.SCAVENGE, false, "JingleDeath", "Time ran out before you reached the shelter.")]
    [InlineData(EGameType.FULL, true, "JingleArmy", "You grabbed what you could, reached the shelter and lived to see the world again.")]
    public void ConclusionPlaysTheJingleAndShowsTheEndingThenAnyKeyGoesToTheMenu(EGameType type, bool alive, string jingle, string text)
    {
        GameHost.Start();
        Host("wait 3");
        GameSessionData data = GameSessionData.Instance;
        data.Setup = GameSetup.LoadGameSetup(type)[0];
        // Both flags get the same value, so each row is either a full win or a full loss.
        data.Conclusion.ControlCharsAlive = data.Conclusion.GoalAchieved = alive;
        data.Conclusion.Resolution = EGameResolution.ARMY_RESCUE;
        data.Conclusion.DaysSurvived = 12;
        data.Conclusion.AddYesCount(3);
        data.Conclusion.SetSurvived("dad", alive);
        Loading.Loader.NextLevelName = "conclusion";
        Loading.Loader.GoToLoading();
        // Polls in 0.1 s steps, at most 100 times (10 s), until the conclusion scene is active.
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != "conclusion"; i++)
            Host("wait 0.1");

        string screen = Host("wait 1", "screen");
        // A playing jingle is found as a GameObject named "Sound " followed by its name.
        Assert.NotNull(GameObject.Find("Sound " + jingle));
        Assert.Equal(ECurrentGameStage.CONCLUSION, data.CurrentGameStage);
        Assert.Contains("EndingText: " + text, screen);
        Assert.Equal(alive, Find<Image>("Ted").enabled);
        Assert.Equal(alive, screen.Contains("LeftLabels: Days survived:"));
        // 12 is the DaysSurvived set above and heads the left column, and the 3 from AddYesCount
        // heads the right one; a losing ending leaves both columns empty.
        Assert.Equal(alive ? "12\n0\n0\n0\n" : string.Empty, Find<Text>("LeftValues").text);
        Assert.Equal(alive ? "3\n0\n0/0\n0\n" : string.Empty, Find<Text>("RightValues").text);

        // Any key, here Space, leads to the menu, and leaving also resets the conclusion to 0 days
        // and NONE.
        Assert.StartsWith("scene: main_menu", Host("key Space", "wait 5", "screen"));
        Assert.Equal(0, data.Conclusion.DaysSurvived);
        Assert.Equal(EGameResolution.NONE, data.Conclusion.Resolution);
    }
}
