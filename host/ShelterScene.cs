using System.Linq;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// What the player touches in the shelter: the journal page with its gestures, the spots of the
    /// interaction layer (shown while the journal is put away) with their interactions, and the fly.
    /// </summary>
    private static void Shelter(SurvivalControl control, dfControl scene, dfControl journal, dfControl interactionLayer)
    {
        GameObject camera = Obj("Main Camera");
        camera.tag = "MainCamera";
        Add<Camera>(camera);

        // The journal page: a flick turns it, a pan scrolls it, a pinch zooms it; put away, a tap brings it back.
        journal.Size = new Vector2(1920, 1080);
        dfSprite background = Df<dfSprite>("JournalBackground", journal);
        background.Size = journal.Size;
        Add<dfFlickGesture>(journal.gameObject);
        Add<dfPanGesture>(journal.gameObject);
        Add<dfResizeGesture>(journal.gameObject);
        Add<JournalPageTouchController>(journal.gameObject, "SurvivalController", control, "Background", background);
        Df<dfButton>("HideJournalButton", journal).Click += (c, e) => control.TheSurvivalGUI.ShowJournalTemp(false);

        // The shelter's spots.
        interactionLayer.gameObject.SetActive(false);
        dfControl radio = scene.Find("Radio");
        ShelterSpot("RadioSpot", interactionLayer, radio, null,
            JsonUtility.FromJson<SurvivalInteraction>(Resources.Load<TextAsset>("Shelter/Radio").text));
        ShelterSpot("FoodSpot", interactionLayer, null, null,
            ShelterInteraction(ESurvivalInteractionType.REPORT_FOOD, "_parameters", new[] { "srv_info_food_header", "srv_info_soup" }));
        ShelterSpot("WaterSpot", interactionLayer, null, null,
            ShelterInteraction(ESurvivalInteractionType.REPORT_WATER, "_parameters", new[] { "srv_info_water_header", "srv_info_water" }));
        // A family member's spot answers while a body part of them shows.
        foreach (string name in Family)
            Set(ShelterSpot(Capital(name) + "Spot", interactionLayer, scene.Find(name), "srv_tooltip_" + name,
                ShelterInteraction(ESurvivalInteractionType.REPORT_CHARACTER, "_parameters", new[] { name })), "_bindedItemsChildrenTest", true);
        dfControl fan = scene.Find("Fan");
        fan.Tooltip = "srv_tooltip_fan";
        ShelterSpot("FanSpot", interactionLayer, fan, null, ShelterInteraction(ESurvivalInteractionType.TOGGLE_FAN, "_delay", 1f));
        dfControl lights = scene.Find("Lights");
        lights.Tooltip = "srv_tooltip_lights";
        ShelterSpot("LightsSpot", interactionLayer, lights, null,
            ShelterInteraction(ESurvivalInteractionType.FLICKER_LIGHTS, "_delay", 1f, "_dayRunLimit", 3));
        ShelterSpot("MapSpot", interactionLayer, scene.Find("map"), "srv_tooltip_map", ShelterInteraction(ESurvivalInteractionType.MAP_MARK));
        ShelterSpot("PipesSpot", interactionLayer, null, "srv_tooltip_pipes",
            ShelterInteraction(ESurvivalInteractionType.PLAY_SOUND, "_parameters", new[] { "PipesRattle" }));
        ShelterSpot("ShelfSpot", interactionLayer, null, "srv_tooltip_shelf",
            ShelterInteraction(ESurvivalInteractionType.GET_RANDOM_TEXT, "_dayRunLimit", 1, "_textData", Resources.Load<TextCollection>("Texts/Shelter")));

        // The fly comes buzzing along one of its paths when the journal is put away; a tap on it silences it.
        dfControl fly = scene.Find("Fly");
        fly.Tooltip = "srv_tooltip_fly";
        Fly flyer = Add<Fly>(fly.gameObject, "_pathsRight", new[] { FlyPath("FlyPathRight", -1100, 1100) }, "_pathsLeft", new[] { FlyPath("FlyPathLeft", 1100, -1100) });
        control.HideTheJournalTemp += flyer.StartMove;
        Set(ShelterSpot("FlySpot", interactionLayer, fly, null, ShelterInteraction(ESurvivalInteractionType.KILL_FLY)), "_followBindedItem", true);
    }

    /// <summary>A clickable spot of the interaction layer, available while its item (if any) shows.</summary>
    private static SurvivalInteractor ShelterSpot(string name, dfControl layer, dfControl item, string customText, params SurvivalInteraction[] interactions)
    {
        return Add<SurvivalInteractor>(Df<dfPanel>(name, layer).gameObject, "_bindedItems", item != null ? new[] { item } : new dfControl[0],
            "_customText", customText ?? string.Empty, "_interactions", interactions);
    }

    /// <summary>fields: name, value, ... of the interaction's serialized fields.</summary>
    private static SurvivalInteraction ShelterInteraction(ESurvivalInteractionType type, params object[] fields)
    {
        var interaction = new SurvivalInteraction();
        Set(interaction, "_interactionType", type);
        for (int i = 0; i + 1 < fields.Length; i += 2)
            Set(interaction, (string)fields[i], fields[i + 1]);
        return interaction;
    }

    /// <summary>A path across the shelter, from x0 to x1, bending up in the middle; hidden until the fly takes it.</summary>
    private static BezierCurve FlyPath(string name, float x0, float x1)
    {
        GameObject path = Obj(name, null, false);
        BezierPoint[] points = new[] { new Vector3(x0, 100), new Vector3(x1, 200) }.Select((p, i) =>
        {
            BezierPoint point = Add<BezierPoint>(Obj(name + "Point" + (i + 1), path));
            point.transform.position = p;
            return point;
        }).ToArray();
        points[0].handle2 = new Vector3((x1 - x0) / 3f, 300);
        points[1].handle1 = new Vector3((x0 - x1) / 3f, 300);
        return Add<BezierCurve>(path, "points", points);
    }
}
