using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// One builder for each scene that the game loads: the objects that the scene's code looks up or
/// binds, under the names it finds them by, with their serialized fields. No art.
/// </summary>
public static partial class Scenes
{
    /// <summary>Where the error reporter posts its reports.</summary>
    public const string ErrorReportUrlSetting = "ERROR_REPORT_URL";

    public static void Register()
    {
        Engine.SceneBuilders["startup"] = Startup;
        Engine.SceneBuilders["loading"] = Loading;
        Engine.SceneBuilders["main_menu"] = MainMenu;
        Engine.SceneBuilders["level_survival"] = LevelSurvival;
        Engine.SceneBuilders["level_scavenge_house"] = ScavengeHouse;
        Engine.SceneBuilders["conclusion"] = Conclusion;
        Engine.SceneBuilders["level_tutorial"] = LevelTutorial;
    }

    /// <summary>The objects that live through the whole game, and the start.</summary>
    private static void Startup()
    {
        Add(Obj("ErrorReporter"), "Assets.Scripts.Utils.ErrorReporter", "url", Environment.GetEnvironmentVariable(ErrorReportUrlSetting) ?? string.Empty);
        Add<GameCenterManager>(Obj("GameCenterManager"));
        Add<ResolutionHandler>(Obj("ResolutionHandler"));
        Add<Assets.Scripts.Utils.CanvasResolutionHandler>(Obj("CanvasResolutionHandler"));
        // These components do not keep themselves; their objects are kept as GameCenterManager keeps its own.
        GameObject login = Obj("InvokeSocialPlatformLogin");
        UnityEngine.Object.DontDestroyOnLoad(login);
        Add<InvokeSocialPlatformLogin>(login);
        GameObject wordwrap = Obj("WordwrapLanguageSetup");
        UnityEngine.Object.DontDestroyOnLoad(wordwrap);
        Add<WordwrapLanguageSetup>(wordwrap);
        GameObject startup = Obj("Startup");
        Add<global::Startup>(startup, "_errorText", Add<Text>(Obj("ErrorText", startup)));
    }

    private static void Loading()
    {
        Gui();
        Color[] colors = { new Color(0.2f, 0.1f, 0.1f), new Color(0.1f, 0.2f, 0.1f), new Color(0.1f, 0.1f, 0.2f) };
        var screens = new SLoadingScreen[colors.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            GameObject panel = Obj("LoadingScreen" + (i + 1), null, false);
            var image = Add<Image>(Obj("Image", panel));
            image.enabled = false;
            screens[i] = Struct<SLoadingScreen>("_guiPanel", panel, "_backColor", colors[i], "_images", new List<Image> { image });
        }
        Add<LoadingSetup>(Obj("LoadingSetup"), "_loadingScreens", screens, "_backgroundImage", Add<Image>(Obj("Background")));
    }
}
