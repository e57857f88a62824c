/*
 * Builds the main menu scene in code. It creates a MenuControl and six panels that fade in and out
 * through paired alpha tweens, then adds the buttons, sliders and toggles whose listeners call the
 * control and switch panels. Add and Set take pairs of a member name and a value for the game's
 * components, which wires the panels, templates and game setups into them. switchView records a
 * view number on the control, then hides one panel and shows another. RefreshOptions copies the
 * control's settings back onto the settings widgets after any action that changes them. Most
 * visible texts are localization keys, each with a LocalizationText beside it.
 */
using System;
using System.Collections.Generic;
using Assets.GUI;
using Assets.GUI.MainMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The main menu: the button panel, the game modes, the difficulty panel, the settings, the
    /// statistics with the achievement list, the credits; panels show and hide with their tweens.
    /// </summary>
    private static void MainMenu()
    {
        Gui();
        EventSystem eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
        GameObject root = Obj("MenuControl");
        MenuControl menu = Add<MenuControl>(root);

        // Only the button panel starts visible; every other panel starts at alpha 0 until its show
        // tween plays.
        SimpleAnimation buttons = Panel("ButtonPanel", true, eventSystem);
        SimpleAnimation game = Panel("GamePanel", false, eventSystem);
        SimpleAnimation difficulty = Panel("DifficultyPanel", false, eventSystem);
        SimpleAnimation options = Panel("OptionsPanel", false, eventSystem);
        SimpleAnimation score = Panel("ScorePanel", false, eventSystem);
        SimpleAnimation credits = Panel("CreditsPanel", false, eventSystem);
        // The view numbers used are 1 for the top menu, 2 for settings, 3 for achievements, 4 for
        // credits, 5 for the game modes and 6 for the difficulty panel. The number is set on the
        // control before the panels change.
        Action<int, SimpleAnimation, SimpleAnimation> switchView = (view, from, to) =>
        {
            menu.SetCurrentMenuView(view);
            from.Hide();
            to.Show();
        };

        // The buttons of the top menu.
        Button newGame = Btn("NewGameButton", buttons, "menu_new_game", () => switchView(5, buttons, game));
        // The continue button gets no listener here; it goes to the ButtonPanel along with the new
        // game button.
        Button continueButton = Btn("ContinueButton", buttons, "menu_continue", null);
        // The settings widgets are refreshed after the switch, so they show the control's current
        // values.
        Btn("SettingsButton", buttons, "menu_settings", () => { switchView(2, buttons, options); RefreshOptions(menu, options.gameObject); });
        Btn("AchievementsButton", buttons, "menu_achievements", () => switchView(3, buttons, score));
        // Credits bypasses switchView: the view is set to 4 and the credits panel shown, but the
        // button panel is not hidden here.
        Btn("CreditsButton", buttons, "menu_credits", () => { menu.SetCurrentMenuView(4); menu.ShowCredits(); credits.Show(); });
        Btn("QuitButton", buttons, "menu_quit", menu.ExitGame);
        Add<ButtonPanel>(buttons.gameObject, "continueButton", continueButton, "newGameButton", newGame);
        // These events let the control itself hide and show the top buttons.
        menu.HideButtons += buttons.Hide;
        menu.ShowButtons += buttons.Show;

        // The game modes.
        foreach (EGameType type in new[] { EGameType.FULL, EGameType.SCAVENGE, EGameType.SURVIVAL, EGameType.TUTORIAL })
        {
            // "SCAVENGE" becomes "Scavenge", giving the object "ScavengeModeButton" and the label
            // key "menu_mode_scavenge".
            string mode = type.ToString().Substring(0, 1) + type.ToString().Substring(1).ToLower();
            Button tile = Btn(mode + "ModeButton", game, "menu_mode_" + mode.ToLower(), () => switchView(6, game, difficulty));
            // Each tile carries the first setup that LoadGameSetup returns for its type, so every
            // type needs at least one setup.
            Add<GamePanelButton>(tile.gameObject, "button", tile, "gameModeTitleLabel", tile.GetComponentInChildren<Text>(true),
                "gameModeImage", tile.GetComponent<Image>(), "gameSetup", GameSetup.LoadGameSetup(type)[0]);
        }
        // Back from the modes returns to the top menu (view 1).
        Btn("GameBackButton", game, "menu_back", () => switchView(1, game, buttons));

        // The chosen mode with its difficulty figures.
        GameObject diffButtons = Obj("DifficultyButtons", difficulty.gameObject);
        // The three difficulty buttons get no listeners here; they go to DifficultyButtons
        // together with their labels.
        Button easy = Btn("EasyButton", diffButtons, "menu_easy", null);
        Button normal = Btn("NormalButton", diffButtons, "menu_normal", null);
        Button hard = Btn("HardButton", diffButtons, "menu_hard", null);
        // Label finds the Text that Btn added through Loc, so these are the buttons' localized
        // labels.
        DifficultyButtons difficultyButtons = Add<DifficultyButtons>(diffButtons, "easyButton", easy, "normalButton", normal, "hardButton", hard,
            "easyButtonText", Label(easy), "normalButtonText", Label(normal), "hardButtonText", Label(hard));
        // There are three statistics panels, for the full, scavenge and survival modes; the
        // tutorial mode has none here.
        Add<DifficultyPanel>(difficulty.gameObject,
            "_gameModeTitleLabel", Txt("ModeTitle", difficulty.gameObject, string.Empty),
            "_gameModeImg", Add<Image>(Obj("ModeImage", difficulty.gameObject)),
            "_difficultyButtons", difficultyButtons,
            "_gameModeDescriptionLabel", Txt("ModeDescription", difficulty.gameObject, string.Empty),
            "_difficultyDataPanelFull", Stats("FullStats", difficulty.gameObject, "PrepTime", "preptime", "RunTime", "runtime", "ShelterStock", "shelterstock",
                "SuitcaseStock", "suitcasestock", "ExpSicknessChance", "expsick", "ExpInvDmgChance", "dmg", "ExpRaidersFollowChance", "raiders", "TroubleChance", "trouble"),
            "_difficultyDataPanelScavenge", Stats("ScavengeStats", difficulty.gameObject, "PrepTime", "preptime", "RunTime", "runtime"),
            "_difficultyDataPanelSurvival", Stats("SurvivalStats", difficulty.gameObject, "FamilyMembers", "family", "ItemsCollected", "items", "FoodCollected", "food",
                "WaterCollected", "water", "ExpSicknessChance", "expsick", "ExpInvDmgChance", "dmg", "ExpRaidersFollowChance", "raiders", "TroubleChance", "trouble"),
            "_startButton", Btn("StartButton", difficulty, "menu_start", null));
        // Back from the difficulty panel returns to the mode list (view 5), not to the top menu.
        Btn("DifficultyBackButton", difficulty, "menu_back", () => switchView(5, difficulty, game));

        // The settings.
        GameObject optionsObject = options.gameObject;
        // Each slider writes the control's working value on every change, and the music and sfx
        // sliders also call the control's preview methods.
        Slider sensitivity = Sld("SliderSensitivity", optionsObject, v => menu.ControlModeRotationSensitvity = v);
        Slider music = Sld("SliderMusic", optionsObject, v => { menu.VolumeMusic = v; menu.SetPreviewMusic(); });
        Slider sfx = Sld("SliderSfx", optionsObject, v => { menu.VolumeSfx = v; menu.SetPreviewSfx(); });
        Tgl("PinnedStickToggle", optionsObject, "menu_options_pinned_stick", v => menu.PinnedStick = v);
        Tgl("RightPanelRotateToggle", optionsObject, "menu_options_right_panel_rotate", v => menu.RightPanelRotate = v);
        Tgl("SkipIntroToggle", optionsObject, "menu_options_skip_intro", v => menu.SkipIntro = v);
        Tgl("DisableFlashesToggle", optionsObject, "menu_options_disable_flashes", v => menu.DisableFlashes = v);
        Tgl("DataLoggingToggle", optionsObject, "menu_options_data_logging", v => menu.GameplayDataLogging = v);
        Toggle vSync = Tgl("VSyncToggle", optionsObject, "vsync", v => menu.VSync = v);
        // The language label starts empty; RefreshOptions fills it with the control's current
        // language.
        Txt("LanguageLabel", optionsObject, string.Empty);
        // After the language changes, the whole panel is refreshed, not only the label.
        Btn("PrevLanguageButton", options, "<", () => { menu.PrevLanguage(); RefreshOptions(menu, optionsObject); });
        Btn("NextLanguageButton", options, ">", () => { menu.NextLanguage(); RefreshOptions(menu, optionsObject); });
        Btn("ApplyButton", options, "menu_apply", menu.ApplySettings);
        // After a reject the widgets are refreshed, so they show the values the control holds
        // again.
        Btn("RejectButton", options, "menu_reject", () => { menu.RejectSettings(); RefreshOptions(menu, optionsObject); });
        Btn("ResetButton", options, "menu_reset", menu.ResetSettings);
        // Leaving the settings rejects unapplied changes first, then returns to the top menu.
        Btn("SettingsBackButton", options, "menu_back", () => { menu.RejectSettings(); switchView(1, options, buttons); });
        Add<OptionsPanel>(optionsObject, "_RotationSensitive", sensitivity, "_musicVolume", music, "_sfxVlume", sfx,
            "_versionLabel", Txt("VersionLabel", optionsObject, string.Empty), "vSync", vSync.gameObject);

        // The statistics and achievements.
        GameObject scoreObject = score.gameObject;
        // One atlas is shared by the achievement template and the family memory pictures.
        var atlas = new SpriteAtlas();
        GameObject prefabs = Obj("Prefabs");
        // The Prefabs holder is fully transparent, so the achievement template under it never
        // shows.
        Add<CanvasGroup>(prefabs).alpha = 0f;
        GameObject template = Obj("AchievementTemplate", prefabs);
        RectTransform templateRect = (RectTransform)template.transform;
        // The template is 600 by 100.
        templateRect.sizeDelta = new Vector2(600, 100);
        Achievement achievement = Add<Achievement>(template, "_icon", Add<Image>(Obj("Icon", template)), "_name", Txt("Name", template, string.Empty),
            "_description", Txt("Description", template, string.Empty), "_achievementAtlas", atlas, "_rectTranform", templateRect);
        // The list is both the parent that achievements go under and the scroll view's content,
        // set a few lines below.
        GameObject list = Obj("AchievementList", scoreObject);
        Add<ScorePanel>(scoreObject, "_recordText", Txt("RecordText", scoreObject, string.Empty), "familyMemories", Add<Image>(Obj("FamilyMemory", scoreObject)),
            "familyMemoriesSpritesNames", new[] { "memory_family", "memory_picnic", "memory_garden" }, "familyMemoriesSpritesAtlas", atlas,
            "achievemtnsParent", (RectTransform)list.transform, "_achievementPrefab", achievement,
            "buttonUp", Btn("ScrollUpButton", score, "^", null), "buttonDown", Btn("ScrollDownButton", score, "v", null),
            "_scrollRect", Add<ScrollRect>(Obj("AchievementScroll", scoreObject), "content", (RectTransform)list.transform));
        Btn("PlatformAchievementsButton", score, "menu_platform_achievements", menu.ShowAchievementsIfIOSorAndroid);
        Btn("ScoreBackButton", score, "menu_back", () => switchView(1, score, buttons));

        // The credits.
        Add<CreditsPanel>(credits.gameObject, "_creditsText", Txt("CreditsText", credits.gameObject, string.Empty),
            "_creditsTextShadow", Txt("CreditsTextShadow", credits.gameObject, string.Empty));
        Btn("CreditsBackButton", credits, "menu_back", () => switchView(1, credits, buttons));

        // The background: decorations shown at random and an animation that comes and goes.
        var decors = new List<Image> { Add<Image>(Obj("DecorCandle")), Add<Image>(Obj("DecorRadio")), Add<Image>(Obj("DecorCandle")) };
        // The background uses the same two-tween fade as the menus, but its
        // disableEventSystemOnPlay is set to false.
        SimpleAnimation background = Panel("BackgroundAnimation", false, eventSystem);
        Set(background, "disableEventSystemOnPlay", false);

        // A setup list is loaded for every EGameType value, including types that have no mode
        // tile.
        var setups = new List<MenuControl.GameSetupByType>();
        foreach (EGameType type in Enum.GetValues(typeof(EGameType)))
            setups.Add(new MenuControl.GameSetupByType { EGameType = type, GameSetups = GameSetup.LoadGameSetup(type) });
        Set(menu, "SetupsToLoad", setups.ToArray());
        Set(menu, "_decors", decors);
        Set(menu, "_backAnimations", new[] { background });
        Set(menu, "_gamePanel", game.gameObject);
        // Each panel's component is fetched back from the object that Panel made and the code
        // above filled.
        Set(menu, "_difficultyPanel", difficulty.GetComponent<DifficultyPanel>());
        Set(menu, "_buttonPanel", buttons.GetComponent<ButtonPanel>());
        Set(menu, "_scorePanel", score.GetComponent<ScorePanel>());
        Set(menu, "_optionsPanel", options.GetComponent<OptionsPanel>());
        Set(menu, "_creditsPanel", credits.GetComponent<CreditsPanel>());
        Set(menu, "_difficultyTexts", Resources.Load<TextCollection>("Texts/Difficulty"));
        Set(menu, "_creditsTexts", new[] { "credits_title", "credits_design", "credits_thanks" });
        Set(menu, "eventSystem", eventSystem);
    }

    /// <summary>A panel that shows and hides by tweening the alpha of its CanvasGroup.</summary>
    private static SimpleAnimation Panel(string name, bool shown, EventSystem eventSystem)
    {
        // Both tweens target the same alpha member: show goes from 0 to 1 and hide from 1 to 0,
        // each over 0.3 seconds. The starting alpha matches the shown flag, so a hidden panel is
        // invisible before its first tween.
        GameObject panel = Obj(name);
        CanvasGroup group = Add<CanvasGroup>(panel);
        group.alpha = shown ? 1f : 0f;
        var alpha = new dfComponentMemberInfo { Component = group, MemberName = "alpha" };
        dfTweenFloat show = panel.AddComponent<dfTweenFloat>();
        show.Target = alpha; show.StartValue = 0f; show.EndValue = 1f; show.Length = 0.3f;
        dfTweenFloat hide = panel.AddComponent<dfTweenFloat>();
        hide.Target = alpha; hide.StartValue = 1f; hide.EndValue = 0f; hide.Length = 0.3f;
        return Add<SimpleAnimation>(panel, "eventSystem", eventSystem, "show", show, "hide", hide);
    }

    /// <summary>A button with its label, a localization key that the label translates.</summary>
    private static Button Btn(string name, Component parent, string label, Action onClick)
    {
        // The Image gives the button a graphic, and Loc adds a child Text named "Label" that holds
        // the key.
        GameObject go = Obj(name, parent.gameObject);
        Add<Image>(go);
        Button button = Add<Button>(go);
        Loc(go, label);
        // A null action leaves the button without a listener, for buttons that other components
        // handle.
        if (onClick != null)
            button.onClick.AddListener(() => onClick());
        return button;
    }

    /// <summary>
    /// Transform is a Component, so this overload hands GameObject parents to the one above.
    /// </summary>
    private static Button Btn(string name, GameObject parent, string label, Action onClick)
    {
        return Btn(name, parent.transform, label, onClick);
    }

    private static Text Label(Button button)
    {
        // The search includes inactive children, so the label is found even while the button is
        // inactive.
        return button.GetComponentInChildren<Text>(true);
    }

    private static Text Txt(string name, GameObject parent, string text)
    {
        Text t = Add<Text>(Obj(name, parent));
        t.text = text;
        return t;
    }

    /// <summary>A label whose text, a localization key, is translated when the scene starts.</summary>
    private static Text Loc(GameObject parent, string key, string name = "Label")
    {
        // The Text starts out holding the key itself, and the LocalizationText is given that Text.
        Text t = Txt(name, parent, key);
        Add<LocalizationText>(t.gameObject, "_text", t);
        return t;
    }

    private static Slider Sld(string name, GameObject parent, Action<float> onChange)
    {
        Slider slider = Add<Slider>(Obj(name, parent));
        slider.onValueChanged.AddListener(v => onChange(v));
        return slider;
    }

    private static Toggle Tgl(string name, GameObject parent, string label, Action<bool> onChange)
    {
        GameObject go = Obj(name, parent);
        Toggle toggle = Add<Toggle>(go);
        Loc(go, label);
        toggle.onValueChanged.AddListener(v => onChange(v));
        return toggle;
    }

    /// <summary>A mode's statistics: one row (label and value) for each name, label key pair.</summary>
    private static DifficultyDataPanel Stats(string name, GameObject parent, params string[] rows)
    {
        GameObject panel = Obj(name, parent);
        var data = new List<DifficultyData>();
        // Names come in pairs: ("PrepTime", "preptime") makes a row "PrepTime" whose label key is
        // "menu_game_diff_preptime". A trailing unpaired name is ignored.
        for (int i = 0; i + 1 < rows.Length; i += 2)
        {
            GameObject row = Obj(rows[i], panel);
            data.Add(Add<DifficultyData>(row, "label", Loc(row, "menu_game_diff_" + rows[i + 1]), "value", Txt("Value", row, string.Empty)));
        }
        return Add<DifficultyDataPanel>(panel, "_difficultyData", data);
    }

    /// <summary>Shows the settings' working values on the settings panel, as its bindings do.</summary>
    private static void RefreshOptions(MenuControl menu, GameObject options)
    {
        // Widgets are found by the names given when they were made, so a renamed widget breaks
        // this lookup. Setting a value or isOn here runs the listeners added above when the value
        // changes, which sends the same values back to the control and runs the previews again.
        options.transform.Find("SliderSensitivity").GetComponent<Slider>().value = menu.ControlModeRotationSensitvity;
        options.transform.Find("SliderMusic").GetComponent<Slider>().value = menu.VolumeMusic;
        options.transform.Find("SliderSfx").GetComponent<Slider>().value = menu.VolumeSfx;
        options.transform.Find("PinnedStickToggle").GetComponent<Toggle>().isOn = menu.PinnedStick;
        options.transform.Find("RightPanelRotateToggle").GetComponent<Toggle>().isOn = menu.RightPanelRotate;
        options.transform.Find("SkipIntroToggle").GetComponent<Toggle>().isOn = menu.SkipIntro;
        options.transform.Find("DisableFlashesToggle").GetComponent<Toggle>().isOn = menu.DisableFlashes;
        options.transform.Find("DataLoggingToggle").GetComponent<Toggle>().isOn = menu.GameplayDataLogging;
        options.transform.Find("LanguageLabel").GetComponent<Text>().text = menu.CurrentLanguage;
    }
}
