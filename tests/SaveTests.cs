/*
 * Checks that a survival game in the save file comes back through Continue after a fresh start.
 * State folds the session and managers into one semicolon-joined string, so a single equality
 * compares days, stock, sorted items, events, every character's needs and the GUI texts. Restart
 * resets the engine and settings, then starts the host again with the saved data still in place.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests : GameTest
{
    private static string State(SurvivalControl control)
    {
        GameSessionData data = GameSessionData.Instance;
        return string.Join(";",
            data.DaysSurvived, control.TheRationManager.Food, control.TheRationManager.Water,
            string.Join(",", data.GetAvailableItems().OrderBy(x => x)),
            control.TheEventManager.CurrentEvent?.Name, control.TheEventManager.IsEventScheduled("RescueRadio"),
            string.Join(",", control.TheCharacterManager.GetCharacters().Select(c =>
                c.Name + c.Dead + c.DaysSinceFood + c.DaysSinceWater + c.Sick + c.Hurt + c.Tired + c.Crazy + c.IsHungry())),
            control.TheSurvivalGUI.CurrentEventText, control.TheSurvivalGUI.CurrentStatusText.TrimEnd("<br>".ToCharArray()));
    }

    /// <summary>The program ends and starts again with the same data folder.</summary>
    private static void Restart()
    {
        Engine.Reset();
        Settings.Data = new SettingsData();
        GameHost.Start();
    }

    [Fact]
    public void ContinueBringsBackTheSavedDay()
    {
        SurvivalControl control = SurvivalTests.StartSurvival();
        SurvivalTests.EndDay();
        SurvivalTests.EndDay();
        string seen = Host("screen");
        // The rations screen is captured, then left with PrevButton so the level is back where it
        // was before State reads it.
        string rations = Host("click NextButton", "screen", "click PrevButton");
        string state = State(control);

        Restart();
        Host("wait 3", "click ContinueButton", "wait 8");
        Assert.Equal("level_survival", SceneManager.GetActiveScene().name);
        control = Object.FindObjectOfType<SurvivalControl>();
        Assert.Equal(seen, Host("screen"));
        Assert.Equal(rations, Host("click NextButton", "screen", "click PrevButton"));
        Assert.Equal(state, State(control));

        // The loaded game goes on from where it was saved: the next day's title is Day 4.
        Assert.Contains("TitleLabel: Day 4", SurvivalTests.EndDay());
    }

    [Fact]
    public void ContinueFollowsTheSaveFile()
    {
        GameHost.Start();
        // With no save yet, Continue is disabled.
        Assert.Contains("[button ContinueButton, disabled]", Host("wait 3", "screen"));

        // Starting a level, even with no family and no supplies, leaves something Continue can
        // load.
        SurvivalTests.StartSurvival(family: 0, food: 0, water: 0, events: null);
        Restart();
        Assert.Contains("[button ContinueButton]", Host("wait 3", "screen"));

        Host("click ContinueButton", "wait 8");
        Character dad = Object.FindObjectOfType<SurvivalControl>().TheCharacterManager.GetCharacter("dad");
        // With no food or water dad dies within 20 days; once that game ends, Continue is disabled
        // again.
        for (int day = 0; day < 20 && !dad.Dead; day++)
            SurvivalTests.EndDay();
        Host("click NextButton", "wait 3");
        SceneManager.LoadScene("main_menu");
        Assert.Contains("[button ContinueButton, disabled]", Host("wait 3", "screen"));
    }
}
