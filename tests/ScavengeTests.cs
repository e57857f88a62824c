/*
 * Plays the scavenge level with keys and waits, checking the watch, movement, the four-slot bag,
 * delivery at the shelter door, the crate, and how scavenge and full games conclude. StartFromMenu
 * goes through the menu and polls until the level is active. LoadLevel sets the session up
 * directly instead. WalkTo holds an arrow key while polling the player's z, so Grab and the tests
 * rely on the level being laid out along z, with the shelter door near z = 1. WaitFor polls for up
 * to 3000 steps of 0.03 s and then asserts, so a timeout fails with the condition still false.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScavengeTests : GameTest
{
    private const string Level = "level_scavenge_house";

    /// <summary>From the menu: the mode and difficulty picked, Start, until the level shows.</summary>
    private static void StartFromMenu(string mode, string difficulty)
    {
        GameHost.Start();
        Host("wait 3", "click NewGameButton", "wait 0.5", "click " + mode + "ModeButton", "wait 0.5", "click " + difficulty, "click StartButton");
        // Polls up to 300 times every 0.03 s, about 9 s, without asserting; callers check the
        // scene themselves.
        for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != Level; i++)
            Host("wait 0.03");
    }

    /// <summary>The level loaded as the menu starts it, with no prepare time: the player moves at once.</summary>
    private static void LoadLevel(EGameType type, int gameTime = 60)
    {
        GameHost.Start();
        Host("wait 3");
        GameSessionData.Instance.Setup = GameSetup.LoadGameSetup(type)[0];
        GameSessionData.Instance.SetScavengeData(0, gameTime);
        SceneManager.LoadScene(Level);
        Host("wait 3");
    }

    /// <summary>
    /// Both look their object up again on every access, so they stay valid after a restart reloads
    /// the scene.
    /// </summary>
    private static Transform Player { get { return GameObject.Find("Player").transform; } }
    private static PlayerInventory Bag { get { return Object.FindObjectOfType<PlayerInventory>(); } }

    /// <summary>Holds the up or down arrow until the player reaches z.</summary>
    private static void WalkTo(float z)
    {
        // The direction is chosen once from the start. The loop stops within 0.01 of z or after
        // 600 steps (18 s); walking from 0 to 4.5, for example, holds UpArrow until z ≥ 4.49.
        bool forward = z > Player.position.z;
        string key = forward ? "UpArrow" : "DownArrow";
        Host("hold " + key);
        for (int i = 0; i < 600 && (forward ? Player.position.z < z - 0.01f : Player.position.z > z + 0.01f); i++)
            Host("wait 0.03");
        Host("release " + key);
    }

    /// <summary>Walks to the item and grabs it; its slots change 0.75 s after the grab.</summary>
    private static void Grab(string item)
    {
        WalkTo(GameObject.Find(item).transform.position.z);
        // The 1.5 s wait covers the 0.75 s before the slots change.
        Host("key Space", "wait 1.5");
    }

    private static void WaitFor(System.Func<bool> condition)
    {
        for (int i = 0; i < 3000 && !condition(); i++)
            Host("wait 0.03");
        Assert.True(condition());
    }

    private static string[] Slots()
    {
        // Each slot holds an icon name, or slot_free when empty; an item of weight two shows its
        // icon in two slots.
        return new[] { Bag._item1, Bag._item2, Bag._item3, Bag._item4 };
    }

    [Fact]
    public void TheWatchTicksThePrepareThenTheGameTimeAndEndsTheLevel()
    {
        StartFromMenu("Scavenge", "HardButton");
        Watch watch = Object.FindObjectOfType<Watch>();
        // The watch starts at 55 and counts the 5 s of prepare time down to 50, and the held key
        // doesn't move the player during that time.
        Assert.Contains("TimeLeft: 55", Host("wait 2", "screen"));

        // The player waits through the 5 s of prepare time, then runs.
        Host("hold UpArrow");
        WaitFor(() => watch.TimeLeft == 50);
        Assert.Equal(Scenes.ScavengeStart, Player.position);
        Assert.Contains("TimeLeft: 50", Host("screen"));
        // Once the watch goes below 50 the player can move, so after one more tick and 0.5 s the
        // player is over 2 units ahead.
        WaitFor(() => watch.TimeLeft == 49);
        Host("wait 0.5", "release UpArrow");
        Assert.True(Player.position.z > Scenes.ScavengeStart.z + 2f);

        // The 50 s of game time tick down; away from the shelter the player perishes.
        WaitFor(() => watch.TimeLeft == 0);
        // At 0 the level is still active; the conclusion scene only follows later.
        Assert.Equal(Level, SceneManager.GetActiveScene().name);
        WaitFor(() => SceneManager.GetActiveScene().name == "conclusion");
        Assert.False(GameSessionData.Instance.GotToBunker);
        Assert.False(GameSessionData.Instance.Conclusion.ControlCharsAlive);
        // The perished game is counted once in the profile.
        Assert.Equal(1, Settings.Data.PlayerProfile.GetRecord<int>("PerishedScavenge"));
    }

    [Fact]
    public void TheMovementKeysMoveThePlayer()
    {
        LoadLevel(EGameType.SCAVENGE);
        // 5 units a second, forward and back.
        Host("hold UpArrow", "wait 1", "release UpArrow");
        float z = Player.position.z;
        // One second held moves the player between 5 and 5.2 units; after release the position
        // stays put.
        Assert.InRange(z, Scenes.ScavengeStart.z + 5f, Scenes.ScavengeStart.z + 5.2f);
        Host("wait 1");
        Assert.Equal(z, Player.position.z);
        Host("hold S", "wait 0.5", "release S");
        // S moves backward as DownArrow does: half a second gives about 2.5 units.
        Assert.InRange(Player.position.z, z - 2.7f, z - 2.5f);

        // At full speed the smoke trails play, and again after a stop.
        PlayerMovement movement = Object.FindObjectOfType<PlayerMovement>();
        movement.EnableLimitedMove(false, true);
        var trail = (ParticleSystem)SceneKit.Get(movement, "_currentRunTrail1");
        // Running, stopping and running again must leave the first run trail playing.
        Host("hold UpArrow", "wait 0.3", "release UpArrow", "wait 0.3", "hold UpArrow", "wait 0.3");
        Assert.True(trail.isPlaying);
    }

    [Fact]
    public void GrabbedItemsTakeTheirWeightAndAFullBagRefusesTheNext()
    {
        LoadLevel(EGameType.SCAVENGE);
        Grab("Son");
        // Son takes two slots, and the grabbed object is removed from the scene.
        Assert.Equal(new[] { "icon_son", "icon_son", "slot_free", "slot_free" }, Slots());
        Assert.Null(GameObject.Find("Son"));
        Grab("Radio");
        Grab("Suitcase");
        Assert.Equal(new[] { "icon_son", "icon_son", "icon_radio", "icon_suitcase" }, Slots());
        // Son, radio and suitcase fill all four slots, so the Bag full label appears.
        Assert.Contains("FullLabel: Bag full", Host("wait 0.6", "screen"));

        Grab("Gasmask");
        // With a full bag the gasmask stays in the scene and Space shows No room; the alert is
        // gone 2 s later and the last slot is unchanged.
        Assert.NotNull(GameObject.Find("Gasmask"));
        Assert.Contains("NoRoomAlert: No room", Host("key Space", "screen"));
        Assert.DoesNotContain("NoRoomAlert", Host("wait 2", "screen"));
        Assert.Equal("icon_suitcase", Bag._item4);
    }

    [Fact]
    public void AtTheShelterDoorEverythingCarriedGoesIntoTheShelter()
    {
        LoadLevel(EGameType.SCAVENGE);
        Grab("Soup");
        Grab("Son");
        // Walking back to z = 1 empties the bag into the shelter in grab order, with the soup
        // stored as food.
        WalkTo(1f);
        Host("wait 1.5");
        Assert.True(Bag.IsInventoryEmpty());
        Assert.Equal(new[] { "slot_free", "slot_free", "slot_free", "slot_free" }, Slots());
        ShelterInventory shelter = Object.FindObjectOfType<ShelterInventory>();
        Assert.Equal(new[] { "food", "son" }, shelter.GetItems().Select(x => x.SurvivalName));
    }

    [Fact]
    public void AFullGameGoesToTheShelterWithWhatWasBroughtIn()
    {
        LoadLevel(EGameType.FULL, 40);
        Grab("Soup");
        Grab("Water");
        Grab("Son");
        WalkTo(1f);
        Host("wait 1");
        Grab("Radio");
        Grab("Medkit");
        WalkTo(1f);
        WaitFor(() => SceneManager.GetActiveScene().name == "level_survival");

        GameSessionData data = GameSessionData.Instance;
        Assert.True(data.GotToBunker);
        Assert.Equal(new[] { "son" }, data.FamilyInShelter);
        Assert.Equal(1, data.FamilyMembersCollected);
        Assert.Equal(1, data.FoodCollected);
        Assert.Equal(1, data.WaterCollected);
        // Soup and water count toward the food and water totals, radio and medkit arrive as items
        // (the medkit as firstaid), and these four non-family items make the TotalItemsCollected
        // record of 4.
        Assert.Equal(new[] { "radio", "firstaid" }, data.GetAvailableItems());
        Host("wait 3");
        Find<RationsCharacter>("RationsDad").DoActivateMedkit();
        // DoActivateMedkit on dad's rations card makes him the medkit target.
        Assert.Equal("dad", Object.FindObjectOfType<SurvivalControl>().TheRationManager.MedkitTarget?.Name);
        Assert.DoesNotContain("Tooltip1", Host("click HideJournalButton", "wait 1.5", "click MapSpot", "screen"));
        Assert.False(data.EnableShelter);
        Assert.Equal(1, Settings.Data.PlayerProfile.GetRecord<int>("SurvivedScavenge"));
        Assert.Equal(4, Settings.Data.PlayerProfile.GetRecord<int>("TotalItemsCollected"));
    }

    [Fact]
    public void WalkingIntoTheCratePushesItAndBreaksItAfterEnoughHits()
    {
        LoadLevel(EGameType.SCAVENGE);
        Rigidbody crate = Find<Rigidbody>("Crate");
        WalkTo(4.5f);
        // Reaching z = 4.5 pushes the crate forward and counts one collision.
        Assert.True(crate.velocity.z > 0f);
        Assert.Equal(1, Settings.Data.PlayerProfile.GetRecord<int>("Collisions"));
        // Up to five more runs at the crate; the loop stops once it is destroyed, which a Unity
        // object reports as false, and by then 3 collisions are counted in all.
        for (int i = 0; i < 5 && crate; i++)
        {
            WalkTo(2f);
            WalkTo(4.5f);
        }
        Assert.Null(GameObject.Find("Crate"));
        Assert.Equal(3, Settings.Data.PlayerProfile.GetRecord<int>("Collisions"));
    }

    [Fact]
    public void AScavengeGameConcludesWithWhoGotIn()
    {
        // A previous best of 5 must not be lowered by this game's single item.
        Settings.Data.PlayerProfile.AddRecord("MostItemsCollected", 5);
        LoadLevel(EGameType.SCAVENGE, 20);
        Grab("Soup");
        Grab("Mom");
        WalkTo(1f);
        WaitFor(() => SceneManager.GetActiveScene().name == "conclusion");

        ConclusionData conclusion = GameSessionData.Instance.Conclusion;
        Assert.True(GameSessionData.Instance.GotToBunker);
        Assert.True(conclusion.ControlCharsAlive);
        Assert.True(conclusion.HasSurvived("dad"));
        Assert.True(conclusion.HasSurvived("mom"));
        // Dad and mom count as survivors, while the son and daughter left behind don't; only the
        // soup counts as an item.
        Assert.False(conclusion.HasSurvived("son"));
        Assert.False(conclusion.HasSurvived("daughter"));
        PlayerProfile profile = Settings.Data.PlayerProfile;
        Assert.Equal(1, profile.GetRecord<int>("SurvivedScavenge"));
        Assert.Equal(0, profile.GetRecord<int>("PerishedScavenge"));
        Assert.Equal(1, profile.GetRecord<int>("TotalItemsCollected"));
        Assert.Equal(5, profile.GetRecord<int>("MostItemsCollected"));
    }

    [Fact]
    public void HoldingTheRestartButtonRestartsTheLevel()
    {
        LoadLevel(EGameType.SCAVENGE);
        Grab("Soup");
        // After holding for 1 s the level is still active; after 2.5 s in all, releasing goes to
        // the loading scene, and 3 s later the level is back fresh with the soup, the start
        // position and an empty bag.
        Host("hold RestartButton", "wait 1");
        Assert.Equal(Level, SceneManager.GetActiveScene().name);
        Host("wait 1.5", "release RestartButton", "wait 0.5");
        Assert.Equal("loading", SceneManager.GetActiveScene().name);
        Host("wait 3");
        Assert.Equal(Level, SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Soup"));
        Assert.Equal(Scenes.ScavengeStart, Player.position);
        Assert.True(Bag.IsInventoryEmpty());
    }

    [Fact]
    public void ABagHoldsFourWeightAndEachItemOnce()
    {
        LoadLevel(EGameType.SCAVENGE);
        Item soup = GameObject.Find("Soup").GetComponent<Item>();
        Item mom = GameObject.Find("Mom").GetComponent<Item>();
        Item son = GameObject.Find("Son").GetComponent<Item>();

        Assert.True(Bag.AddItem(soup));
        // AddItem returns false for an item already in the bag.
        Assert.False(Bag.AddItem(soup));
        Assert.False(Bag.IsInventoryFull());
        Assert.True(Bag.WillItemFit(mom));
        // Son fits beside the soup at first, so mom is added; after that son no longer fits and
        // the whole expression is false. Mom being added is what fills the bag on the next line.
        Assert.False(Bag.WillItemFit(son) && Bag.AddItem(mom) && Bag.WillItemFit(son));
        Assert.True(Bag.IsInventoryFull());
        Assert.False(Bag.AddItem(son));
        Host("wait 1");
        // Soup takes one slot and mom three.
        Assert.Equal(new[] { "icon_food", "icon_mom", "icon_mom", "icon_mom" }, Slots());
        Assert.Equal(mom, Bag.LastItemAdded);
    }

    [Fact]
    public void ItemsOverTheFreeSlotsDoNotFitAndAnEmptiedBagTakesThemAgain()
    {
        LoadLevel(EGameType.SCAVENGE);
        Item son = GameObject.Find("Son").GetComponent<Item>();
        Item mom = GameObject.Find("Mom").GetComponent<Item>();
        Item daughter = GameObject.Find("Daughter").GetComponent<Item>();

        Assert.True(Bag.AddItem(son));
        // Son takes two slots, leaving two, which is too few for mom's three; the daughter fits in
        // them and fills the bag.
        Assert.False(Bag.WillItemFit(mom));
        Assert.False(Bag.AddItem(mom));
        Assert.True(Bag.AddItem(daughter));
        Assert.True(Bag.IsInventoryFull());

        // ResetInventory empties every slot, after which mom's three fit again and the last slot
        // stays free.
        Bag.ResetInventory();
        Assert.True(Bag.IsInventoryEmpty());
        Assert.True(Bag.AddItem(mom));
        Host("wait 1");
        Assert.Equal(new[] { "icon_mom", "icon_mom", "icon_mom", "slot_free" }, Slots());
    }
}
