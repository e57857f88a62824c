/*
 * Plays survival days through the journal and checks rations, decisions, expeditions and both
 * endings against game state and screen text. StartSurvival fills in GameSessionData the way the
 * menu would and loads the level directly, and EndDay advances one day. The tests call these two
 * in turn, reading the returned screen dump or the SurvivalControl's managers after each day. The
 * random seed is fixed before the level loads, so events and expedition outcomes are drawn from a
 * seeded sequence.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SurvivalTests : GameTest
{
    /// <summary>A survival game as the menu sets it up: dad and `family` others, the supplies, the events.</summary>
    internal static SurvivalControl StartSurvival(int family = 3, int food = 6, int water = 6, string events = "Events/Custom", EGameDifficulty difficulty = EGameDifficulty.NORMAL)
    {
        // The 3 s wait lets the main menu come up before the session is filled in. The level is
        // then loaded by scene name, skipping the menu clicks.
        GameHost.Start();
        Host("wait 3");
        GameSessionData data = GameSessionData.Instance;
        data.Setup = GameSetup.LoadGameSetup(EGameType.SURVIVAL)[0];
        data.Difficulty = difficulty;
        data.SetSurvivalData(true, false, 0, family, water, food);
        data.CustomEventsPath = events;
        // Seeds UnityEngine.Random, which fixes the sequence for everything the level draws after
        // it loads.
        Random.InitState(11);
        SceneManager.LoadScene("level_survival");
        Host("wait 2");
        return Object.FindObjectOfType<SurvivalControl>();
    }

    /// <summary>Turns the journal's pages to the end of the day, answering a yes or no event, and waits for the next day.</summary>
    internal static string EndDay(string answer = "ButtonNo")
    {
        // Two page turns reach the decision page. If a yes/no event is visible there, the button
        // named by answer is clicked (for example "ButtonYes"); otherwise nothing is answered. A
        // last page turn and a 3 s wait end the day, and the new day's screen is returned.
        Host("click NextButton", "click NextButton");
        GameObject yes = GameObject.Find("ButtonYes");
        if (yes != null && yes.GetComponent<dfControl>().IsVisible)
            Host("click " + answer);
        return Host("click NextButton", "wait 3", "screen");
    }

    [Fact]
    public void ADayPassesInTheJournal()
    {
        StartSurvival();
        string day1 = Host("screen");
        Assert.Contains("TitleLabel: Day 1", day1);
        Assert.Contains("sirens", day1);

        string day2 = EndDay();
        Assert.Contains("TitleLabel: Day 2", day2);
        Assert.Contains("forgotten bottle of water", day2);
        Assert.Equal(2, GameSessionData.Instance.DaysSurvived);
    }

    [Fact]
    public void RationsTakeFromTheStockAndHungerFollows()
    {
        // family: 1 gives dad and one other character, and events: null leaves CustomEventsPath
        // null.
        SurvivalControl control = StartSurvival(family: 1, events: null);
        Character dad = control.TheCharacterManager.GetCharacter("dad");
        Character other = control.TheCharacterManager.GetCharacters().First(c => c != dad && !c.Dead);
        // Button names use the capitalised character name, so "mom" gives FoodMom.
        string otherName = char.ToUpper(other.Name[0]) + other.Name.Substring(1);

        // From 6 of each, two food rations bring planned food to 5.5 and one water ration brings
        // planned water to 5.75. After the day ends, the stock holds 5.5 food, dad (who drank) has
        // gone 0 days without water, and the other character 1 day.
        Host("click NextButton", "click FoodDad", "click WaterDad", "click Food" + otherName);
        Assert.Equal(5.5f, control.TheRationManager.FoodWithConsumption);
        Assert.Equal(5.75f, control.TheRationManager.WaterWithConsumption);
        Host("click NextButton", "click NextButton", "wait 3");
        Assert.Equal(5.5f, control.TheRationManager.Food);
        Assert.Equal(0, dad.DaysSinceWater);
        Assert.Equal(1, other.DaysSinceWater);

        string status = string.Empty;
        // Ends up to six more days without water for the other character, until thirst sets in and
        // the status text mentions it.
        for (int day = 0; day < 6 && !other.IsThirsty(); day++)
            status = EndDay();
        Assert.True(other.IsThirsty());
        Assert.Contains("thirst", status.ToLower());

        // Dad drinks; the other dies of thirst, and is not reported after that.
        for (int day = 0; day < 6 && !other.Dead; day++)
            status = Host("click NextButton", "click WaterDad", "click PrevButton") + EndDay();
        Assert.Equal(EDeathReason.THIRST, other.DeathReason);
        // One more day after the death: the dead character is no longer reported as dying of
        // thirst.
        Assert.DoesNotContain("dying of thirst", Host("click NextButton", "click WaterDad", "click PrevButton") + EndDay());
    }

    [Fact]
    public void YesNoAndItemDecisionsReportTheirOutcome()
    {
        SurvivalControl control = StartSurvival();
        GameSessionData.Instance.AddAvailableItem("map");
        EndDay();
        Assert.Equal("CustomHatchKnock", control.TheEventManager.CurrentEvent.Name);
        Host("click NextButton", "click NextButton");
        // While the decision is unanswered the page has no NextButton, so the day cannot end until
        // yes or no is clicked.
        Assert.DoesNotContain("NextButton", Host("screen"));
        float water = control.TheRationManager.Water;
        // Answering yes costs one bottle: water drops by exactly 1, and the yes count becomes 1.
        string day3 = Host("click ButtonYes", "click NextButton", "wait 3", "screen");
        Assert.Contains("drank one of our bottles", day3);
        Assert.Equal(water - 1, control.TheRationManager.Water);
        Assert.Equal(1, GameSessionData.Instance.Conclusion.YesCount);

        Assert.Equal("CustomSupplyTruck", control.TheEventManager.CurrentEvent.Name);
        // The supply truck offers item slots instead of yes/no. Picking the map's slot records the
        // map as the last item used, and at day's end adds 2 to water and hides the item panel.
        Assert.DoesNotContain("ButtonYes", Host("click NextButton", "click NextButton", "screen"));
        Host("click EventItem3_2");
        Assert.Equal("map", control.TheEventManager.LastItemUsed.SurvivalName);
        water = control.TheRationManager.Water;
        Assert.Contains("way through the sewers", EndDay());
        Assert.Equal(water + 2, control.TheRationManager.Water);
        Assert.False(Find<dfControl>("ItemPanel3").IsVisible);
    }

    [Fact]
    public void AnExpeditionGoesOutAndEnds()
    {
        SurvivalControl control = StartSurvival(events: null);
        GameSessionData.Instance.AddAvailableItem("flashlight");
        Host("click NextButton", "click NextButton", "click PlanExpedition");
        // A plan made on the first day does not bring the expedition event on the next day; the
        // second plan does.
        EndDay();
        Assert.NotEqual(ESurvivalEventType.EXPEDITION_EVENT, control.TheEventManager.SurvivalEventType);
        Host("click NextButton", "click NextButton", "click PlanExpedition");
        EndDay();
        Assert.Equal(ESurvivalEventType.EXPEDITION_EVENT, control.TheEventManager.SurvivalEventType);
        Assert.Contains("Mom is in good shape for an expedition.", Host("click NextButton", "click NextButton", "click ExpeditionMom", "screen"));
        InventoryItem slot = Object.FindObjectsOfType<InventoryItem>().First(i => i.name == "Inventory1");
        // Clicks Inventory1 up to 20 times, 0.3 s apart, until the slot holds the flashlight.
        for (int i = 0; i < 20 && slot.ItemName != "flashlight"; i++)
            Host("wait 0.3", "click Inventory1");
        Assert.Equal("flashlight", slot.ItemName);
        EndDay();
        Character mom = control.TheCharacterManager.GetCharacter("mom");
        Assert.True(mom.AwayOnExpedition);
        // Sending mom removes the flashlight from the available items and counts one expedition.
        Assert.False(GameSessionData.Instance.IsAvailable("flashlight", false));
        Assert.Equal(1, GameSessionData.Instance.Conclusion.ExpeditionCount);

        string status = string.Empty;
        // Allows at most 8 days for the expedition to end. Mom either dies lost on it or comes
        // back, and the flashlight is then either available again or reported broken.
        for (int day = 0; day < 8 && mom.AwayOnExpedition; day++)
            status = EndDay();
        Assert.False(mom.AwayOnExpedition);
        if (mom.Dead)
            Assert.Equal(EDeathReason.LOST_ON_EXPEDITION, mom.DeathReason);
        else
        {
            Assert.Contains("Mom came back", status);
            Assert.True(GameSessionData.Instance.IsAvailable("flashlight") || status.Contains("The flashlight broke"));
        }
    }

    [Fact]
    public void StarvingAloneEndsInTheConclusion()
    {
        // Dad alone, with no food or water, for up to 20 days until he dies.
        SurvivalControl control = StartSurvival(family: 0, food: 0, water: 0, events: null);
        Character dad = control.TheCharacterManager.GetCharacter("dad");
        string screen = string.Empty;
        for (int day = 0; day < 20 && !dad.Dead; day++)
            screen = EndDay();
        Assert.True(dad.Dead);
        Assert.Contains("days in the shelter", screen);
        Assert.Contains("TitleLabel: Day " + GameSessionData.Instance.DaysSurvived, screen);
        Assert.Contains(": Dad died of", screen);
        // A game that has ended in death can no longer be loaded.
        Assert.False(GameSessionData.Instance.CanBeLoaded);

        Host("click NextButton", "wait 3");
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        Assert.False(conclusion.ControlCharsAlive);
        Assert.False(conclusion.HasSurvived("dad"));
        Assert.True(conclusion.DaysSurvived > 2);
        // The PerishedSurvival record is read through a newly constructed PlayerProfile and must
        // be 1.
        Assert.Equal(1, new PlayerProfile().GetRecord<int>("PerishedSurvival"));
    }

    [Fact]
    public void TheRescueWinsTheGame()
    {
        SurvivalControl control = StartSurvival(events: null);
        // Scheduling the rescue with 2 makes it the current event after one EndDay. The following
        // day then ends the game with the goal achieved, the army rescue resolution and the
        // controlled characters alive.
        control.TheEventManager.ScheduleEvent("RescueTime", 2);
        string day2 = EndDay();
        Assert.Equal("RescueTime", control.TheEventManager.CurrentEvent.Name);
        string end = EndDay();
        Assert.Contains("days in the shelter", end);
        Host("click NextButton", "wait 3");
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        Assert.True(conclusion.GoalAchieved);
        Assert.Equal(EGameResolution.ARMY_RESCUE, conclusion.Resolution);
        Assert.True(conclusion.ControlCharsAlive);
    }
}
