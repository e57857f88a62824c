using Assets.Scripts.GUI.Scavenge;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The tutorial: the shelter as in level_survival, with the tutorial's GUI and its guiding hands
    /// over the journal (a swipe and a tap, each shown frame by frame), which fade at the first touch.
    /// </summary>
    private static void LevelTutorial()
    {
        LevelSurvival();
        GameObject hands = Df<dfPanel>("Hands", null).gameObject;
        Add<TutorialHands>(hands, "_swipe", GuidingHand("SwipeHand", hands, 3), "_tap", GuidingHand("TapHand", hands, 2));
        GameObject.Find("Journal").GetComponent<JournalPageTouchController>().Hands = hands;

        GameObject gui = Obj("TutorialGUI");
        Add<TutorialGUI>(gui, "_goalLavel", Add<Text>(Obj("GoalLabel", gui)), "_gmanSubtitles", Add<Text>(Obj("GmanSubtitles", gui)),
            "rectTransform", (RectTransform)gui.transform);
        Add(Obj("DeviceChange"), "Assets.Scripts.Utils.DeviceChange");
    }

    /// <summary>A hand's frames, one image each, shown in turn.</summary>
    private static VisibilityAlternator GuidingHand(string name, GameObject hands, int frames)
    {
        GameObject hand = Obj(name, hands);
        var images = new Image[frames];
        for (int i = 0; i < frames; i++)
            images[i] = Add<Image>(Obj(name + (i + 1), hand));
        return Add<VisibilityAlternator>(hand, "_controls", images);
    }
}
