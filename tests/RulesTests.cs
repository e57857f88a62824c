/*
 * Exercises the survival rules through their own entry points. Conditions and effects are built
 * from JSON strings and run directly, while the managers reached through SurvivalControl are
 * checked before and after. Most tests start a real survival level with events off through
 * SurvivalTests.StartSurvival and advance it with SurvivalTests.EndDay. Field reads non-public
 * instance fields by reflection for values the public members don't expose, such as the queue's
 * backing array and a character's hidden levels.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules that the survival days rest on: event conditions and effects, the characters' needs,
/// the rations, the raiders' countdown, and what a saved game keeps.
/// </summary>
public class RulesTests : GameTest
{
    private static bool Condition(EEventCondition type, int value = 0, string target = "")
    {
        // The enum goes in by its ToString name, the value as a bare number and the target as a
        // quoted string.
        var condition = JsonUtility.FromJson<EventCondition>("{\"_type\":\"" + type + "\",\"_value\":" + value + ",\"_target\":\"" + target + "\"}");
        // Test gets null for both object arguments, so only conditions that need neither can be
        // checked this way.
        return condition.Test(null, null, false);
    }

    private static bool Effect(EEventEffectAction action, string target = "", int value = 0, bool protection = false)
    {
        var effect = JsonUtility.FromJson<EventEffect>("{\"_action\":\"" + action + "\",\"_value\":" + value + ",\"_target\":\"" + target + "\"}");
        // Execute reports whether the effect took hold; protection is passed straight through.
        return effect.Execute(false, protection);
    }

    private static object Field(object target, string name)
    {
        // A misspelled name fails with a NullReferenceException, because GetField then returns
        // null.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    [Fact]
    public void ConditionsReadTheDaysAndTheCountdown()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(events: null);
        SurvivalTests.EndDay();
        SurvivalTests.EndDay();
        // Two EndDay calls after the start make three days survived. ABOVE 2 and BELOW 4 hold,
        // while ABOVE 3 and BELOW 3 don't, so both comparisons are strict.
        Assert.Equal(3, GameSessionData.Instance.DaysSurvived);
        Assert.True(Condition(EEventCondition.DAYS_PASSED_ABOVE, 2));
        Assert.False(Condition(EEventCondition.DAYS_PASSED_ABOVE, 3));
        Assert.True(Condition(EEventCondition.DAYS_PASSED_BELOW, 4));
        Assert.False(Condition(EEventCondition.DAYS_PASSED_BELOW, 3));

        Assert.False(Condition(EEventCondition.IS_COUNTDOWN_OVER));
        // A countdown of 1 isn't over when started; one UpdateCountdown runs it out and schedules
        // InvasionAssault.
        control.TheEventManager.StartCountdown(1);
        Assert.False(Condition(EEventCondition.IS_COUNTDOWN_OVER));
        control.TheEventManager.UpdateCountdown();
        Assert.True(Condition(EEventCondition.IS_COUNTDOWN_OVER));
        Assert.True(control.TheEventManager.IsEventScheduled("InvasionAssault"));

        // The level starts with 6 food and 6 water, as the next test confirms (6+2=8, 6−2=4).
        // WATER_BELOW 6 fails since 6 isn't below 6, and HEADCOUNT_ABOVE 3 needs four or more
        // people.
        Assert.True(Condition(EEventCondition.FOOD_ABOVE, 5));
        Assert.False(Condition(EEventCondition.WATER_BELOW, 6));
        Assert.True(Condition(EEventCondition.HEADCOUNT_ABOVE, 3));
    }

    [Fact]
    public void EffectsChangeSuppliesItemsAndCharacters()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(events: null);
        GameSessionData data = GameSessionData.Instance;
        Assert.True(Effect(EEventEffectAction.ADD_FOOD, value: 2));
        Assert.Equal(8f, control.TheRationManager.Food);
        Assert.True(Effect(EEventEffectAction.REMOVE_WATER, value: 2));
        Assert.Equal(4f, control.TheRationManager.Water);

        Assert.True(Effect(EEventEffectAction.ADD_ITEM, "axe"));
        // Adding an item already held fails.
        Assert.False(Effect(EEventEffectAction.ADD_ITEM, "axe"));
        // A damaged axe is no longer available but is recorded as damaged.
        Assert.True(Effect(EEventEffectAction.DAMAGE_ITEM, "axe"));
        Assert.False(data.IsAvailable("axe", false));
        Assert.True(data.IsDamaged("axe"));

        Character mom = control.TheCharacterManager.GetCharacter("mom");
        Assert.False(mom.Hurt);
        Assert.True(Effect(EEventEffectAction.SET_HURT, "mom", 1));
        Assert.True(mom.Hurt);
        Assert.True(Effect(EEventEffectAction.SET_DEAD, "son", 1));
        // A dead character can't be hurt, so the effect reports false.
        Assert.False(Effect(EEventEffectAction.SET_HURT, "son", 1));

        // Protection keeps a survivor from being sent away, as it keeps them from being killed.
        Assert.False(Effect(EEventEffectAction.SET_GONE, "mom", 1, protection: true));
        Assert.False(mom.Gone);
        Assert.True(Effect(EEventEffectAction.SET_GONE, "mom", 1));
        Assert.True(mom.Gone);

        var copy = new EventEffect();
        // Only the copy is executed, so CopyFrom must carry _flagValue and target across for the
        // int flag to become 5.
        copy.CopyFrom(JsonUtility.FromJson<EventEffect>("{\"_action\":\"SET_FLAG_INT\",\"_target\":\"copied\",\"_flagValue\":\"5\"}"));
        copy.Execute(false);
        Assert.Equal(5, control.TheEventManager.GetFlag<int>("copied"));
    }

    [Fact]
    public void ATradeOrAShelfTextWithTooFewToChooseFromStillEnds()
    {
        SurvivalTests.StartSurvival(events: null);
        // With too few to choose from, the barter still runs and leaves no success effects.
        var trade = JsonUtility.FromJson<EventInitializer>("{\"_initializerType\":\"TRADE_BARTER\",\"_parameters\":[\"2\",\"fmt\",\"radio\"]}");
        var evt = ScriptableObject.CreateInstance<SurvivalEvent>();
        trade.Run(evt);
        Assert.Empty(evt.SuccessEffects);

        // With a single entry, each run picks the same text, so two runs append LastResult twice.
        var shelf = JsonUtility.FromJson<SurvivalInteraction>("{\"_interactionType\":\"GET_RANDOM_TEXT\",\"_textData\":{\"_entries\":[{\"_text\":\"srv_shelf_manual\",\"_params\":[]}]}}");
        var text = new System.Text.StringBuilder();
        shelf.Run(new System.Text.StringBuilder(), text);
        shelf.Run(new System.Text.StringBuilder(), text);
        Assert.Equal(shelf.LastResult + shelf.LastResult, text.ToString());
    }

    [Fact]
    public void TrailingLineBreaksComeOffTheStatus()
    {
        var status = new System.Text.StringBuilder("Dad went mad.<br><br><br>");
        // The count 3 removes the three trailing <br> tags.
        SurvivalGUI.RemoveLineBreak(status, 3);
        Assert.Equal("Dad went mad.", status.ToString());
    }

    [Fact]
    public void TheQueueHoldsOnlyWhatWasEnqueuedAndReusesItsSlots()
    {
        var queue = new NoAllocQueue<int>();
        Assert.False(queue.Contains(0));
        for (int i = 1; i <= 100; i++)
        {
            queue.Enqueue(i);
            queue.Enqueue(-i);
            Assert.Equal(i, queue.Dequeue());
            Assert.Equal(-i, queue.Dequeue());
        }
        // After 100 rounds of two enqueues and two dequeues, the backing array is still 4 long, so
        // freed slots are reused rather than the array growing with the total enqueued.
        Assert.Equal(4, ((int[])Field(queue, "array")).Length);
    }

    [Fact]
    public void AnyCharacterInTheShelterIsOneWhoIsThere()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(events: null);
        CharacterManager characters = control.TheCharacterManager;
        foreach (string name in new[] { "mom", "son", "daughter" })
            characters.GetCharacter(name).SetDead(EDeathReason.KILLED);
        // Twenty draws guard against a random pick that happens to land on dad.
        for (int i = 0; i < 20; i++)
            Assert.Equal("dad", characters.GetAnyCharacter(true).Name);
        characters.GetCharacter("dad").SetDead(EDeathReason.KILLED);
        Assert.Null(characters.GetAnyCharacter(true));
    }

    [Fact]
    public void CharactersNeedWaterAndTheMedkitHeals()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(family: 1, events: null);
        Character dad = control.TheCharacterManager.GetCharacter("dad");
        GameSessionData.Instance.AddAvailableItem("firstaid");
        dad.Hurt = true;
        SurvivalTests.EndDay();
        // On the rations screen, giving dad the medkit and water heals him, uses up firstaid and
        // resets his days without water.
        Host("click NextButton", "click MedkitDad", "click WaterDad", "click NextButton", "click NextButton", "wait 3");
        Assert.False(dad.Hurt);
        Assert.False(GameSessionData.Instance.IsAvailable("firstaid", false));
        Assert.Equal(0, dad.DaysSinceWater);

        // With no more water dad must die of thirst within ten days; the loop stops on the day he
        // dies.
        for (int day = 0; day < 10 && !dad.Dead; day++)
            SurvivalTests.EndDay();
        Assert.True(dad.Dead);
        Assert.Equal(EDeathReason.THIRST, dad.DeathReason);
    }

    [Fact]
    public void RationsCannotBePlannedBeyondTheStockAndTheShelfFollowsIt()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(food: 1, events: null);
        RationManager rations = control.TheRationManager;
        // With one food, planning 1 succeeds, planning 0.25 more exceeds the stock, and −1 gives
        // back what was planned.
        Assert.True(rations.PlanConsumption(1f, 0f));
        Assert.False(rations.PlanConsumption(0.25f, 0f));
        Assert.True(rations.PlanConsumption(-1f, 0f));

        // The visible water sprites follow the stock: 7 after adding 2, and 2 once consuming 5
        // leaves 3.
        rations.AddSupplies(0, 2);
        int Shown(string slot) => Object.FindObjectsOfType<dfSprite>().Count(s => s.name.StartsWith(slot) && s.IsVisible);
        Assert.Equal(7, Shown("WaterSlot"));
        Assert.True(rations.ConsumeSupplies(0, 5));
        Assert.Equal(3f, rations.Water);
        Assert.Equal(2, Shown("WaterSlot"));
        Assert.True(GameObject.Find("WaterGroup").GetComponent<dfControl>().IsVisible);
    }

    [Fact]
    public void TheRaidersComeWhenAnExpeditionRunsTheCountdownOut()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(events: null);
        EventManager events = control.TheEventManager;
        events.StartCountdown(3);
        // After a countdown of 3 is started, TryToStartCountdown still reports true, and one
        // UpdateCountdown later the countdown is up.
        Assert.True(events.TryToStartCountdown());
        events.UpdateCountdown();
        Assert.True(events.IsCountdownUp());
        Assert.True(events.IsEventScheduled("InvasionAssault"));
    }

    [Fact]
    public void ALoadedGameKeepsTheDifficultyAndTheFamilysNature()
    {
        SurvivalControl control = SurvivalTests.StartSurvival(events: null, difficulty: EGameDifficulty.EASY);
        Assert.Equal(70, control.TheEventManager.ChanceToGetSickOnFallout);
        SurvivalTests.EndDay();
        Character mom = control.TheCharacterManager.GetCharacter("mom");
        // These fields set a character's individual nature; each must come back unchanged from a
        // save and load.
        string[] nature = { "_hungerLevel", "_energyLevel", "_sickLevel", "_sanityLevel", "_fatigueBarrier", "_sicknessTimeout", "_nextProgressDay" };
        object[] before = nature.Select(n => Field(mom, n)).ToArray();

        // Resetting the engine and the settings stands for quitting and restarting the program;
        // Continue then loads the saved game.
        Engine.Reset();
        Settings.Data = new SettingsData();
        GameHost.Start();
        Host("wait 3", "click ContinueButton", "wait 8");
        control = Object.FindObjectOfType<SurvivalControl>();
        Assert.Equal(70, control.TheEventManager.ChanceToGetSickOnFallout);
        // Along with the sickness chance, the easy difficulty's expedition break chance of 40 must
        // also survive the load.
        Assert.Equal(40, control.TheEventManager.ChanceToBreakExpeditionInventory);
        mom = control.TheCharacterManager.GetCharacter("mom");
        Assert.Equal(before, nature.Select(n => Field(mom, n)).ToArray());
    }
}
