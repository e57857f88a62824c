using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    private static readonly string[] Family = { "dad", "mom", "son", "daughter" };

    /// <summary>
    /// The shelter: the survival controller with its parts, the journal (status, rations, event
    /// pages and their pickers), the family drawn from body parts, and the shelter's objects.
    /// </summary>
    private static void LevelSurvival()
    {
        Gui();
        GameObject controlObject = Obj("SurvivalControl");
        SurvivalControl control = Add<SurvivalControl>(controlObject);
        PauseMenu(true);

        // The shelter, with the family and what the journal shows and hides in it.
        dfPanel scene = Df<dfPanel>("Scene", null);
        foreach (string name in Family)
        {
            dfControl character = Df<dfPanel>(name, scene);
            BodyPart(character, "body", "BODY");
            BodyPart(character, "head", "HEAD");
            BodyPart(character, "head_sick", "HEAD", "_sick", true);
            BodyPart(character, "head_hurt", "HEAD", "_hurt", true);
            BodyPart(character, "eyelids", "EYELIDS");
            BodyPart(character, "dead", "SPECIAL", "_dead", true);
        }
        dfSprite lights = Df<dfSprite>("Lights", scene);
        dfSprite fly = Df<dfSprite>("Fly", scene);
        GameObject dust = Obj("Dust");
        Df<dfSprite>("marker", scene, false);
        GameObject fan = Df<dfSprite>("Fan", scene).gameObject;
        dfTweenFloat fanCycle = fan.AddComponent<dfTweenFloat>();
        dfTweenFloat fanRunner = fan.AddComponent<dfTweenFloat>();
        fanRunner.LoopType = dfTweenLoopType.Repeat;
        GameObject[] foodSlots = Enumerable.Range(1, 8).Select(i => Df<dfSprite>("FoodSlot" + i, scene, false).gameObject).ToArray();
        GameObject[] waterSlots = Enumerable.Range(1, 8).Select(i => Df<dfSprite>("WaterSlot" + i, scene, false).gameObject).ToArray();
        GameObject foodDecor = Df<dfSprite>("FoodDecor", scene, false).gameObject;
        GameObject waterDecor = Df<dfSprite>("WaterDecor", scene, false).gameObject;
        var charDecor = Family.Select(name => Struct<CharacterManager.SDecorInfo>("_charName", name,
            "_decor", new[] { Df<dfSprite>(name + "_decor", scene, false).gameObject })).ToArray();
        dfControl radio = Df<dfSprite>("Radio", scene);
        radio.Tooltip = "srv_tooltip_radio";
        Text dayTimer = Add<Text>(Obj("DayTimerText"));
        dfControl interactionLayer = Df<dfPanel>("InteractionLayer", null);

        // The journal.
        dfPanel journal = Df<dfPanel>("Journal", null);
        dfLabel title = Df<dfLabel>("TitleLabel", journal);
        dfPanel statusPanel = Df<dfPanel>("StatusPanel", journal);
        dfRichTextLabel statusLabel = Df<dfRichTextLabel>("StatusLabel", statusPanel);
        statusLabel.Size = new Vector2(600, 400);
        string[] shortDoodles = { "doodle_cat", "doodle_sun" };
        string[] longDoodles = { "doodle_tree" };
        foreach (string doodle in shortDoodles.Concat(longDoodles))
            Df<dfSprite>(doodle, statusPanel, false);

        dfPanel rationPanel = Df<dfPanel>("RationPanel", journal, false);
        Df<dfRichTextLabel>("TextLabel", rationPanel);
        dfSprite[] foodRations = Enumerable.Range(1, 6).Select(i => Df<dfSprite>("FoodRation" + i, rationPanel)).ToArray();
        dfSprite[] waterRations = Enumerable.Range(1, 6).Select(i => Df<dfSprite>("WaterRation" + i, rationPanel)).ToArray();
        dfLabel foodExtra = Df<dfLabel>("FoodExtra", rationPanel);
        dfLabel waterExtra = Df<dfLabel>("WaterExtra", rationPanel);
        var rationChars = new List<dfControl>();
        foreach (string name in Family)
        {
            string who = Capital(name);
            dfSprite row = Decision<RationsCharacter>("Rations" + who, rationPanel, name);
            dfButton food = Df<dfButton>("Food" + who, row);
            dfButton water = Df<dfButton>("Water" + who, row);
            dfButton medkit = Df<dfButton>("Medkit" + who, row);
            RationsCharacter rations = row.GetComponent<RationsCharacter>();
            Set(rations, "_foodSlot", food);
            Set(rations, "_waterSlot", water);
            Set(rations, "_medkitSlot", medkit);
            food.Click += (c, e) => rations.DoActivateFood();
            water.Click += (c, e) => rations.DoActivateWater();
            medkit.Click += (c, e) => rations.DoActivateMedkit();
            rationChars.Add(row);
        }

        dfPanel eventPanel = Df<dfPanel>("EventPanel", journal, false);
        Df<dfRichTextLabel>("TextLabel", eventPanel);
        dfSprite[] eventDoodles = new[] { "doodle_radio", "doodle_raiders", "doodle_rats", "doodle_storm", "doodle_army" }
            .Select(name => Df<dfSprite>(name, eventPanel, false)).ToArray();
        dfPanel yesNo = Df<dfPanel>("YesNoPanel", eventPanel, false);
        Df<dfButton>("ButtonYes", yesNo).Click += (c, e) => control.DecideYes();
        Df<dfButton>("ButtonNo", yesNo).Click += (c, e) => control.DecideNo();
        dfPanel[] itemPanels = new dfPanel[4];
        for (int count = 1; count <= 4; count++)
        {
            itemPanels[count - 1] = Df<dfPanel>("ItemPanel" + count, eventPanel, false);
            for (int i = 1; i <= count; i++)
                Decision<EventItem>("EventItem" + count + "_" + i, itemPanels[count - 1], string.Empty);
        }
        dfPanel expeditionEvent = Df<dfPanel>("ExpeditionEventPanel", eventPanel, false);
        dfPanel characterPanel = Df<dfPanel>("CharacterPanel", expeditionEvent);
        foreach (string name in Family)
            Decision<ExpeditionCharacter>("Expedition" + Capital(name), characterPanel, name);
        dfPanel inventoryPanel = Df<dfPanel>("InventoryPanel", expeditionEvent);
        InventoryItem[] inventory = Enumerable.Range(1, 4).Select(i => Decision<InventoryItem>("Inventory" + i, inventoryPanel, string.Empty).GetComponent<InventoryItem>()).ToArray();
        dfSprite planExpedition = Decision<ExpeditionConfirm>("PlanExpedition", eventPanel, string.Empty);

        dfPanel expeditionPanel = Df<dfPanel>("ExpeditionPanel", expeditionEvent);
        dfRichTextLabel expeditionStatus = Df<dfRichTextLabel>("ExpeditionStatusLabel", expeditionPanel);
        dfLabel[] expeditionLabels = Family.Select(name => Df<dfLabel>("Expedition" + Capital(name) + "Label", expeditionPanel)).ToArray();
        dfPanel endPanel = Df<dfPanel>("EndPanel", journal, false);
        dfButton next = Df<dfButton>("NextButton", journal);
        next.Click += (c, e) => control.PushState();
        dfButton previous = Df<dfButton>("PrevButton", journal, false);
        previous.Click += (c, e) => control.PullState();

        dfLabel tooltip1 = Tooltip("Tooltip1");
        dfLabel tooltip2 = Tooltip("Tooltip2");

        var gui = (SurvivalGUI)Get(control, "_survivalGUI");
        object[] guiFields =
        {
            "_sceneControl", scene, "_datTimerText", dayTimer, "_textTitleLabel", title,
            "_statusPanels", new[] { statusPanel }, "_statusPagesLabels", new[] { statusLabel }, "_expeditionStatusLabel", expeditionStatus,
            "_expeditionPanel", expeditionPanel, "_rationPanel", rationPanel, "_eventPanel", eventPanel,
            "_eventExpeditionPanel", expeditionEvent, "_eventYesNoDecisionPanel", yesNo,
            "_eventItemDecisionPanel1", itemPanels[0], "_eventItemDecisionPanel2", itemPanels[1],
            "_eventItemDecisionPanel3", itemPanels[2], "_eventItemDecisionPanel4", itemPanels[3],
            "_inventoryItems", inventory, "_endGui", endPanel,
            "_expeditionDadLabel", expeditionLabels[0], "_expeditionMomLabel", expeditionLabels[1],
            "_expeditionSonLabel", expeditionLabels[2], "_expeditionDaughterLabel", expeditionLabels[3],
            "_rationChars", rationChars.ToArray(), "_waterRations", waterRations, "_foodRations", foodRations,
            "_waterExtraRations", waterExtra, "_foodExtraRations", foodExtra,
            "_shortStatusDoodles", shortDoodles, "_longStatusDoodles", longDoodles, "_eventDoodles", eventDoodles,
            "_lights", lights, "_fly", fly, "_dust", dust, "_fanCycle", fanCycle, "_fanRunner", fanRunner,
            "_infoControls", new[] { radio }, "_tooltip1", tooltip1, "_tooltip2", tooltip2, "_interactionLayer", interactionLayer,
        };
        for (int i = 0; i < guiFields.Length; i += 2)
            Set(gui, (string)guiFields[i], guiFields[i + 1]);

        object characters = Get(control, "_characterManager");
        Set(characters, "_controlChars", Family);
        Set(characters, "_characterRandomDecor", charDecor);

        object rationManager = Get(control, "_rationManager");
        Set(rationManager, "_foodSlots", foodSlots);
        Set(rationManager, "_waterSlots", waterSlots);
        Set(rationManager, "_foodGroup", Df<dfSprite>("FoodGroup", scene, false).gameObject);
        Set(rationManager, "_waterGroup", Df<dfSprite>("WaterGroup", scene, false).gameObject);
        Set(rationManager, "_specialFoodSlot", Df<dfSprite>("FoodSlotPart", scene, false).gameObject);
        Set(rationManager, "_specialWaterSlot", Df<dfSprite>("WaterSlotPart", scene, false).gameObject);

        object items = Get(control, "_itemManager");
        Item[] templates = ItemTemplates();
        Set(items, "_itemTemplates", templates);
        // Each kind of item has its object in the shelter, shown while the shelter holds it; events find them by the item's name.
        foreach (Item template in templates)
            Df<dfSprite>(template.SurvivalName, scene, false);
        Set(items, "_foodDecor", new[] { foodDecor });
        Set(items, "_waterDecor", new[] { waterDecor });

        object events = Get(control, "_eventManager");
        foreach (var database in new[] { "Story", "Decision", "PostExpedition", "Peace", "Absence", "Custom", "Tutorial" })
        {
            string field = database == "Custom" ? "_customEventsSerialize" : database == "Tutorial" ? "_tutorialEventsSerialize"
                : "_" + char.ToLower(database[0]) + database.Substring(1) + "EventDatabaseSerialize";
            Set(events, field, Resources.LoadAll<SurvivalEvent>("Events/" + database).ToList());
        }
        foreach (string texts in new[] { "Intro", "Outro", "Ration", "Status", "Short", "Event", "Expedition" })
            Set(events, "_" + texts.ToLower() + "Texts", Resources.Load<TextCollection>("Texts/" + texts));
        Set(events, "_expeditionChanceIncreasers", new[] { "map", "flashlight" });

        Set(control, "_nextButton", next);
        Set(control, "_prevButton", previous);
        Set(control, "_planExpedition", planExpedition);
        Shelter(control, scene, journal, interactionLayer);
    }

    /// <summary>A df control, child of another, shown or hidden.</summary>
    private static T Df<T>(string name, dfControl parent, bool visible = true) where T : dfControl
    {
        T control = Add<T>(Obj(name, parent != null ? parent.gameObject : null));
        control.IsVisible = visible;
        return control;
    }

    /// <summary>A journal entry for a character (or an item slot): a sprite with its decision script.</summary>
    private static dfSprite Decision<T>(string name, dfControl parent, string character) where T : DecisionCharacter
    {
        dfSprite sprite = Df<dfSprite>(name, parent);
        Add<T>(sprite.gameObject, "_characterName", character);
        Add<dfDataObjectProxy>(Df<dfSprite>("Disabled", sprite, false).gameObject);
        return sprite;
    }

    /// <summary>A tooltip: shown, it fades out after two seconds and hides.</summary>
    private static dfLabel Tooltip(string name)
    {
        dfLabel label = Df<dfLabel>(name, null, false);
        var fade = Add<dfTweenFloat>(label.gameObject, "delayBeforeStarting", 2f, "startValue", 1f);
        fade.Target = new dfComponentMemberInfo { Component = label, MemberName = "Opacity" };
        fade.TweenCompleted += t => label.Hide();
        return label;
    }

    private static void BodyPart(dfControl character, string name, string type, string flag = null, bool value = false)
    {
        var data = new CharBodyPartData();
        Set(data, "_bodyPartType", Enum.Parse(typeof(CharBodyPartData.EBodyPartType), type));
        if (flag != null)
            Set(data, flag, value);
        Add<SurvivalCharBodyPart>(Df<dfSprite>(name, character, false).gameObject, "_data", data);
    }

    /// <summary>The item templates from Resources/Items, as the prefabs the game holds.</summary>
    private static Item[] ItemTemplates()
    {
        GameObject holder = Obj("ItemTemplates", null, false);
        var list = new List<Item>();
        using (JsonDocument doc = JsonDocument.Parse(Resources.Load<TextAsset>("Items").text))
        {
            foreach (JsonElement entry in doc.RootElement.GetProperty("Items").EnumerateArray())
            {
                Item item = Add<Item>(Obj(entry.GetProperty("_survivalName").GetString(), holder));
                JsonUtility.FromJsonOverwrite(entry.GetRawText(), item);
                list.Add(item);
            }
        }
        return list.ToArray();
    }

    private static string Capital(string name)
    {
        return char.ToUpper(name[0]) + name.Substring(1);
    }
}
