using Assets.Scripts.GUI.Survival;
using RG_GameCamera.Input.Mobile;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The pause menu of a level, for the level's builder to call once its GameFlow and its GUI are
    /// built: the PauseMenuControl and the pause GUI, with its own df root so that its controls take
    /// input while the level's are off. The GUI shows and hides with its "Show" and "Hide" tweens and
    /// holds the settings sliders, bound to the control's properties, and the resume, apply and exit
    /// buttons; the level's on-screen controls, if any, hide while paused. survival: the shelter's
    /// pause button; otherwise (a scavenge level) a df pause button and the df restart button
    /// (RestartRadialButton) that is held to restart the level. The level's GUI input, which pausing
    /// turns off, is the scene's dfInputManager, made when the level has none.
    /// </summary>
    public static PauseMenuControl PauseMenu(bool survival)
    {
        dfInputManager input = Object.FindObjectOfType<dfInputManager>();
        if (input == null)
        {
            GameObject gui = Obj("GUI");
            Add<dfGUIManager>(gui);
            input = Add<dfInputManager>(gui);
        }
        GameFlow flow = Object.FindObjectOfType<GameFlow>();

        GameObject root = Obj("PauseGUI");
        Add<dfGUIManager>(root);
        Add<dfInputManager>(root);
        dfPanel panel = Add<dfPanel>(Obj("PauseMenu", root));
        panel.IsVisible = false;
        PauseMenuControl pause = Add<PauseMenuControl>(Obj("PauseMenuControl"), "_pauseGUI", panel.gameObject, "gameFlow", flow, "_inputManager", input);
        // Nothing in the level's code turns pausing on: Escape pauses from the start.
        pause.CanPause = true;
        if (flow != null)
            Set(flow, "_pauseMenu", pause);
        MobileControls mobile = Object.FindObjectOfType<MobileControls>();
        if (mobile != null)
            pause.SetMobileControls(mobile);

        // The tweens that PauseMenuControl binds to its Pause and Unpause events, by their names.
        dfTweenFloat show = Fade(panel, "Show", 0f, 1f);
        show.TweenStarted += t => panel.Show();
        dfTweenFloat hide = Fade(panel, "Hide", 1f, 0f);
        hide.TweenCompleted += t => panel.Hide();
        panel.gameObject.AddComponent<dfTweenEventBinding>().Tween = show;
        panel.gameObject.AddComponent<dfTweenEventBinding>().Tween = hide;

        PauseSlider(panel, "SliderSfx", "menu_options_sfx").ValueChanged += (c, v) => pause.VolumeSfx = v;
        PauseSlider(panel, "SliderMusic", "menu_options_music").ValueChanged += (c, v) => pause.VolumeMusic = v;
        PauseSlider(panel, "SliderSensitivity", "menu_options_sensitivity").ValueChanged += (c, v) => pause.Sensitivty = v;
        PauseButton(panel, "ResumeButton", "menu_continue", pause).Click += pause.TogglePauseOnClick;
        PauseButton(panel, "ApplyButton", "menu_apply", pause).Click += (c, e) => pause.ApplySettings();
        PauseButton(panel, "ExitButton", "menu_quit", pause).Click += (c, e) => pause.ExitToMenu();

        if (survival)
        {
            Button button = Btn("PauseButton", Obj("Hud"), "||", pause.TogglePause);
            Add<SurvivalPauseButton>(button.gameObject, "_inputManger", input, "_button", button);
        }
        else
        {
            dfButton button = Add<dfButton>(Obj("PauseButton", input.gameObject));
            button.Text = "||";
            button.Click += pause.TogglePauseOnClick;
            dfRadialSprite sprite = Add<dfRadialSprite>(Obj("RestartRadialButton", input.gameObject));
            RestartRadialButton restart = Add<RestartRadialButton>(sprite.gameObject);
            restart.RadialSprite = sprite;
            sprite.MouseDown += restart.OnMouseDown;
            sprite.MouseUp += restart.OnMouseUp;
            sprite.MouseLeave += restart.OnMouseLeave;
        }
        return pause;
    }

    /// <summary>A tween of the panel's opacity, on a child object of that name.</summary>
    private static dfTweenFloat Fade(dfControl panel, string name, float from, float to)
    {
        dfTweenFloat tween = Add<dfTweenFloat>(Obj(name, panel.gameObject));
        tween.Target = new dfComponentMemberInfo { Component = panel, MemberName = "Opacity" };
        tween.StartValue = from;
        tween.EndValue = to;
        tween.Length = 0.3f;
        return tween;
    }

    /// <summary>A slider from 0 to 1 with its label, a localization key translated.</summary>
    private static dfSlider PauseSlider(dfControl panel, string name, string label)
    {
        Df<dfLabel>(name + "Label", panel).Text = Settings.Data.LocalizationManager.GetValue(label);
        dfSlider slider = Df<dfSlider>(name, panel);
        slider.MaxValue = 1f;
        return slider;
    }

    /// <summary>A button with its text, a localization key translated, that plays the click sound.</summary>
    private static dfButton PauseButton(dfControl panel, string name, string label, PauseMenuControl pause)
    {
        dfButton button = Df<dfButton>(name, panel);
        button.Text = Settings.Data.LocalizationManager.GetValue(label);
        button.Click += (c, e) => pause.ButtonClick();
        return button;
    }
}
