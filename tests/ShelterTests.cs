/*
 * Drives the shelter scene through the host's text commands and checks what each interaction
 * leaves in the scene objects, in the game state and in the screen dump that a "screen" command
 * returns. Each test begins with StartGame, which clicks through the main menu into the chosen
 * mode and returns the scene's SurvivalControl. The tests then read and set state on that control
 * directly between commands, so the order of commands and assertions is the order of play.
 */
using System.Linq;
using Assets.Scripts.GUI.Scavenge;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShelterTests : GameTest
{
    /// <summary>
    /// Clicks New Game, the mode button named by the argument and Start, waiting between steps for
    /// the menus and the level to load. FindObjectOfType returns null if no SurvivalControl exists
    /// after the final 8 s wait.
    /// </summary>
    private static SurvivalControl StartGame(string mode)
    {
        GameHost.Start();
        Host("wait 3", "click NewGameButton", "wait 0.5", "click " + mode, "wait 0.5", "click StartButton", "wait 8");
        return Object.FindObjectOfType<SurvivalControl>();
    }

    [Fact]
    public void ShelterSpotsRunTheirInteractionsWithinTheirLimits()
    {
        SurvivalControl control = StartGame("SurvivalModeButton");
        // With the journal still open the spot is not active, so clicking it returns the host's
        // "no active object" message instead of a tooltip. Hiding the journal and waiting 1.5 s
        // makes the spots clickable.
        Assert.Contains("no active object named FoodSpot", Host("click FoodSpot"));
        Host("click HideJournalButton", "wait 1.5");

        string food = Host("click FoodSpot", "screen");
        Assert.Contains("Tooltip1: Food:", food);
        // The tooltip shows the ration manager's food count with planned consumption included, so
        // the two must agree.
        Assert.Contains("Tooltip2: Soup cans: " + control.TheRationManager.FoodWithConsumption, food);
        // Character state set directly changes what that character's spot shows: a sick dad shows
        // Sick, and a hidden mom shows no title tooltip.
        control.TheCharacterManager.GetCharacter("dad").Sick = true;
        Assert.Contains("Tooltip2: Sick", Host("click DadSpot", "screen"));
        control.TheCharacterManager.GetCharacter("mom").Hide();
        Assert.DoesNotContain("Tooltip1: Mom", Host("click MomSpot", "screen"));
        // A click hides the Lights control at once, and it is visible again within half a second.
        Host("click LightsSpot");
        Assert.False(Find<dfControl>("Lights").IsVisible);
        Host("wait 0.5");
        Assert.True(Find<dfControl>("Lights").IsVisible);
        // Two clicks with no wait between them leave the fan on, while one click 1.1 s later turns
        // it off, so a click that comes right after another does not switch it back.
        Host("click FanSpot", "click FanSpot");
        Assert.True(control.TheSurvivalGUI.FanOn);
        Host("wait 1.1", "click FanSpot");
        Assert.False(control.TheSurvivalGUI.FanOn);
        // Keeps only the first Tooltip2 line of the shelf's screen dump. Clicking again 1.1 s
        // later must show that same line.
        string shelf = Host("click ShelfSpot", "screen").Split('\n').First(l => l.StartsWith("Tooltip2"));
        Assert.Contains(shelf, Host("wait 1.1", "click ShelfSpot", "screen"));
        Host("click PipesSpot");
        Assert.NotNull(GameObject.Find("Sound PipesRattle"));
        // The map is made available first; its spot then shows the marker and sets the next
        // expedition's return chance bonus to 7.
        control.Data.AddAvailableItem("map");
        Host("click MapSpot");
        Assert.True(Find<dfControl>("marker").IsVisible);
        Assert.Equal(7, control.TheEventManager.NextExpeditionReturnChanceBonus);

        // The radio plays its broadcast on the second tune of days 1, 2 and 3; heard through, it unlocks the achievement.
        for (int day = 1; day <= 3; day++)
        {
            control.Data.DaysSurvived = day;
            // Setting DaysSurvived picks which numbered broadcast sound plays. Each tune is two
            // clicks 1.1 s apart, and the achievement must read false after days 1 and 2 and true
            // after day 3.
            Host("wait 1.1", "click RadioSpot", "wait 1.1", "click RadioSpot");
            Assert.NotNull(GameObject.Find("Sound RadioPanKrowa" + day));
            Assert.Equal(day == 3, Settings.Data.PlayerProfile.IsAchievementUnlocked("ACH_PAN_KROWA"));
        }
        // One more tune after the loop leaves no RadioStatic sound, and 3 s later no tooltip is
        // left on screen.
        Host("wait 1.1", "click RadioSpot");
        Assert.Null(GameObject.Find("Sound RadioStatic"));
        Assert.DoesNotContain("Tooltip1", Host("wait 3", "screen"));
    }

    [Fact]
    public void JournalPageFlicksPansAndPinches()
    {
        StartGame("SurvivalModeButton");
        dfControl journal = Find<dfControl>("Journal");
        // Flicking left turns to the ration page, and flicking right returns to the status page.
        Host("flick Journal left");
        Assert.True(Find<dfControl>("RationPanel").IsVisible);
        Host("flick Journal right");
        Assert.False(Find<dfControl>("RationPanel").IsVisible);
        Assert.True(Find<dfControl>("StatusPanel").IsVisible);

        // The pinch factor scales the journal: a factor of 2 gives about 1.5, and a factor of 10
        // is capped at exactly 2.
        Host("pinch Journal 2");
        Assert.InRange(journal.transform.localScale.x, 1.4f, 1.6f);
        Host("pinch Journal 10");
        Assert.Equal(2f, journal.transform.localScale.x);
        float top = journal.RelativePosition.y;
        // Panning by 200 moves the journal at least 200 above its starting y but not past -540.
        // Panning back by 100 moves it at least 100 down but not past 540.
        Host("pan Journal 200", "wait 1");
        float scrolled = journal.RelativePosition.y;
        Assert.InRange(scrolled, -540f, top - 200f);
        Host("pan Journal -100", "wait 1");
        Assert.InRange(journal.RelativePosition.y, scrolled + 100f, 540f);
    }

    [Fact]
    public void FlyFliesItsPathWithItsSoundUntilSilenced()
    {
        StartGame("SurvivalModeButton");
        Fly fly = Find<Fly>("Fly");
        Host("click HideJournalButton");
        // The sprite's horizontal flip shows which way the fly heads, so it decides which path
        // object must exist and which sign its x takes.
        bool right = fly.GetComponent<dfSprite>().Flip == dfSpriteFlip.FlipHorizontal;
        Assert.NotNull(GameObject.Find(right ? "FlyPathRight" : "FlyPathLeft"));
        AudioSource buzz = GameObject.Find("Sound FlyBuzz").GetComponent<AudioSource>();
        Assert.True(buzz.isPlaying);
        float x = fly.transform.position.x;
        // Clicking the fly stops the buzz but not the flight. A second later the fly has moved
        // further in its direction, and five seconds later it sits between 1000 and 1100 on that
        // side (for example x = -1050 for a fly heading left), with both path objects gone.
        Host("click FlySpot");
        Assert.False(buzz.isPlaying);
        Host("wait 1");
        Assert.True(right ? fly.transform.position.x > x : fly.transform.position.x < x);
        Host("wait 5");
        Assert.InRange(fly.transform.position.x * (right ? 1 : -1), 1000f, 1100f);
        Assert.Null(GameObject.Find("FlyPathRight") ?? GameObject.Find("FlyPathLeft"));
    }

    [Fact]
    public void TutorialPlaysTheShelterWithTheGuidingHandsAndNoOneDies()
    {
        SurvivalControl control = StartGame("TutorialModeButton");
        Assert.Equal("level_tutorial", SceneManager.GetActiveScene().name);
        Assert.Equal("Events/Tutorial", GameSessionData.Instance.CustomEventsPath);
        TutorialHands hands = Find<TutorialHands>("Hands");
        // Index of the first enabled hand control; after 0.75 s a different one must be enabled,
        // so the hands cycle.
        int shown = System.Array.FindIndex(hands.Controls, i => i.enabled);
        Host("wait 0.75");
        Assert.NotEqual(shown, System.Array.FindIndex(hands.Controls, i => i.enabled));
        Host("flick Journal left", "wait 1");
        // Turning a journal page dismisses the hands.
        Assert.False(hands.gameObject.activeSelf);

        // The tutorial's days run to its end, whatever is decided; whoever is in the shelter lives through them.
        var family = control.TheCharacterManager.GetCharacters().Where(c => !c.Dead).Select(c => c.Name).ToList();
        // Guards what the final check means: at least two living characters, and some food and
        // water, at the start.
        Assert.True(family.Count > 1 && control.TheRationManager.Food > 0 && control.TheRationManager.Water > 0);
        // At most 60 rounds. Each round answers yes to any visible decision, turns a page and
        // waits, and the loop stops as soon as the scene is no longer level_tutorial.
        for (int i = 0; i < 60 && SceneManager.GetActiveScene().name == "level_tutorial"; i++)
        {
            GameObject yes = GameObject.Find("ButtonYes");
            if (yes != null && yes.GetComponent<dfControl>().IsVisible)
                Host("click ButtonYes");
            Host("click NextButton", "wait 1.5");
        }
        Assert.Equal("conclusion", SceneManager.GetActiveScene().name);
        Assert.All(family, name => Assert.True(GameSessionData.Instance.Conclusion.HasSurvived(name)));
    }
}
