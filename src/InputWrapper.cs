using UnityEngine;

/// <summary>
/// The game's input axes: the keys and sticks, and the on-screen "Alt" axes fed the same way.
/// </summary>
public static class InputWrapper
{
    public static float GetAxis(string name)
    {
        return Input.GetAxis(name);
    }
}
