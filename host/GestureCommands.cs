using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's gestures on a df control, as a finger makes them, frame by frame: a flick, a pan and a
/// pinch. The control's gesture components recognize them.
/// </summary>
public static class GestureCommands
{
    private const int PinchSpan = 200;

    /// <summary>Runs "flick NAME left|right", "pan NAME DY" or "pinch NAME FACTOR".</summary>
    public static void Run(string command, string arg, TextWriter output)
    {
        int space = arg.LastIndexOf(' ');
        string name = space > 0 ? arg.Substring(0, space).Trim() : arg;
        string value = space > 0 ? arg.Substring(space + 1) : string.Empty;
        dfControl control = UnityEngine.Object.FindObjectsOfType<dfControl>().FirstOrDefault(c => c.name == name && c.gameObject.activeInHierarchy);
        if (control == null)
        {
            output.WriteLine("no active df control named " + name);
            return;
        }
        float amount;
        if (command == "flick" && (value == "left" || value == "right"))
            Flick(control, value == "right");
        else if (command != "flick" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out amount))
        {
            if (command == "pan")
                Pan(control, amount);
            else
                Pinch(control, amount);
        }
        else
            output.WriteLine(command == "flick" ? "flick NAME left|right" : command + " NAME " + (command == "pan" ? "DY" : "FACTOR"));
    }

    /// <summary>A quick 300 pixel drag across the middle of the screen, over three frames.</summary>
    public static void Flick(dfControl control, bool right)
    {
        Drag(control, new Vector2(right ? 300 : -300, 0), 3);
    }

    /// <summary>A slow drag of DY pixels up the screen (down when negative), over half a second.</summary>
    public static void Pan(dfControl control, float dy)
    {
        Drag(control, new Vector2(0, dy), 15);
    }

    /// <summary>Two fingers, 200 pixels apart around the middle of the screen, moved to FACTOR times that over half a second.</summary>
    public static void Pinch(dfControl control, float factor)
    {
        Vector2 center = Middle();
        const int steps = 15;
        for (int i = 0; i <= steps; i++)
        {
            float half = Mathf.Lerp(PinchSpan, PinchSpan * factor, (float)i / steps) * 0.5f;
            dfGestureInput.Touch(control, center - new Vector2(half, 0), center + new Vector2(half, 0));
            Engine.Step();
        }
        dfGestureInput.TouchEnd(control);
        Engine.Step();
    }

    private static void Drag(dfControl control, Vector2 move, int steps)
    {
        Vector2 start = Middle();
        dfGestureInput.MouseDown(control, start);
        Engine.Step();
        for (int i = 1; i <= steps; i++)
        {
            dfGestureInput.MouseMove(control, start + move * ((float)i / steps));
            Engine.Step();
        }
        dfGestureInput.MouseUp(control, start + move);
        Engine.Step();
    }

    private static Vector2 Middle()
    {
        return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }
}
