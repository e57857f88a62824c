/*
 * Runs the game from text commands. Start registers the scenes, loads the startup scene and steps
 * the engine once. Execute then takes one command line at a time and turns it into a key press or
 * hold, a click, a slider move, a gesture, time passing or a screen dump. Most input commands are
 * followed by a single engine step, so their effect is in place before the next command. Screen
 * lists what is visible, and Render reduces rich text to plain lines for it. Execute returns false
 * on quit, or once the application has asked to quit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game at the scene startup, as the engine would, and carries out the input commands.
/// </summary>
public static class GameHost
{
    public static void Start()
    {
        // Register runs first because LoadScene on the next line asks for a scene by name.
        Scenes.Register();
        SceneManager.LoadScene("startup");
        Engine.Step();
    }

    /// <summary>Runs one command; false for quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // The line splits into at most two parts, the command word and the rest: "slide Volume
        // 0.5" gives "slide" and "Volume 0.5". A blank or all-space line gives no parts and is
        // skipped.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        // The rest is trimmed again because extra spaces after the command word can stay at its
        // start.
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "wait":
                // The invariant culture makes "0.5" parse the same in every locale. A missing or
                // non-numeric argument throws out of Execute.
                Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "key":
                // Key names match without regard to case, so "key space" finds KeyCode.Space.
                if (!Enum.TryParse(arg, true, out KeyCode key))
                {
                    output.WriteLine("no key named " + arg);
                    break;
                }
                Input.PressKey(key);
                Engine.Step();
                break;
            case "click":
                GameObject target = Active(arg);
                if (target == null)
                {
                    output.WriteLine("no active object named " + arg);
                    break;
                }
                Engine.Click(target);
                Engine.Step();
                break;
            case "hold":
            case "release":
                // A key name is tried before an object name, so an object named like a key is held
                // as that key. A name that matches neither writes a message and skips the engine
                // step.
                bool hold = parts[0] == "hold";
                if (Enum.TryParse(arg, true, out KeyCode held))
                    Input.HoldKey(held, hold);
                else if (Active(arg) != null)
                    Engine.Press(Active(arg), hold);
                else
                {
                    output.WriteLine("no key or active object named " + arg);
                    break;
                }
                Engine.Step();
                break;
            case "slide":
                // The argument is split at single spaces, so the slider name can't contain one.
                // "slide Volume 0.5" gives the name "Volume" and the value 0.5. A name with no
                // value gives a null slider and the message, and a value that is not a number
                // throws.
                string[] slide = arg.Split(' ');
                GameObject slider = slide.Length > 1 ? Active(slide[0]) : null;
                if (slider == null)
                {
                    output.WriteLine("no active object named " + slide[0] + ", or no value");
                    break;
                }
                Engine.Slide(slider, float.Parse(slide[1], CultureInfo.InvariantCulture));
                Engine.Step();
                break;
            case "screen":
                // Write rather than WriteLine, because every line that Screen builds already ends
                // with a newline.
                output.Write(Screen());
                break;
            case "flick":
            case "pan":
            case "pinch":
                // GestureCommands finds its own control, steps the engine itself and writes its
                // own usage messages.
                GestureCommands.Run(parts[0], arg, output);
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("commands: wait S, key NAME, click NAME, hold NAME, release NAME, slide NAME V, flick NAME left|right, pan NAME DY, pinch NAME FACTOR, screen, quit");
                break;
        }
        // This also ends the loop when something in the game, such as a quit button, requests
        // quitting.
        return !Application.QuitRequested;
    }

    private static GameObject Active(string name)
    {
        // FindObjectsOfType returns only active objects, so inactive ones are never matched. If
        // several share the name, the first one found is used.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
    }

    /// <summary>The active scene's name and the text of every visible label, Text and button, and the value of
    /// every visible slider.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // Objects are listed in the order that FindObjectsOfType returns them, not in screen
        // order. Each component matches at most one branch of the chain below.
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            if (!Engine.IsShown(c.gameObject))
                continue;
            // Empty Texts are skipped. A dfLabel is tested on its rendered text, so a label that
            // holds only markup is skipped too.
            if (c is UnityEngine.UI.Text text && text.isActiveAndEnabled && text.text.Length > 0)
                sb.AppendLine(text.name + ": " + Render(text.text));
            else if (c is UnityEngine.UI.Slider slider && slider.isActiveAndEnabled)
                sb.AppendLine("[slider " + slider.name + "] " + slider.value.ToString(CultureInfo.InvariantCulture));
            else if (c is UnityEngine.UI.Button button && button.isActiveAndEnabled)
                sb.AppendLine("[button " + button.name + (button.interactable ? "]" : ", disabled]"));
            else if (c is dfLabel label && label.IsVisible && Render(label.Text).Length > 0)
                sb.AppendLine(label.name + ": " + Render(label.Text));
            else if (c is dfButton dfb && dfb.IsVisible)
                sb.AppendLine("[button " + dfb.name + (dfb.IsEnabled ? "" : ", disabled") + "] " + dfb.Text);
            else if (c is dfSlider dfs && dfs.IsVisible)
                sb.AppendLine("[slider " + dfs.name + "] " + dfs.Value.ToString(CultureInfo.InvariantCulture));
        }
        return sb.ToString();
    }

    /// <summary>Rich text as plain lines: line breaks kept, images shown as [name], other markup dropped.</summary>
    private static string Render(string text)
    {
        // "Hi<br/>there <img src="bag"/>" becomes "Hi\nthere [bag]".
        text = Regex.Replace(text, @"<br\s*/?>", "\n");
        // Images are replaced before the general tag removal below, which would otherwise drop
        // them along with their names.
        text = Regex.Replace(text, @"<img[^>]*src=""([^""]*)""[^>]*>", "[$1]");
        text = Regex.Replace(text, @"<[^>]+>", string.Empty);
        // A run of two or more line breaks, with blanks between or before them, becomes one empty
        // line. "a \n\n\nb" gives "a\n\nb", while a single break is left alone.
        text = Regex.Replace(text, @"[ \t]*\n(\s*\n)+", "\n\n");
        return text.Trim();
    }
}
