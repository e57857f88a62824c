/*
 * Maps action names to key codes for one control setup and answers key queries by name. LoadSetup
 * must run first, because IsDown, IsUp and GetAxis look keys up in the map it fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public static InputHandler TheInputHandler;

    private Dictionary<string, KeyCode> _activeControlSetup = new Dictionary<string, KeyCode>();

    private string _activeControlSetupName = string.Empty;

    // Use this for initialization
    private void Awake()
    {
        if (TheInputHandler == null)
        {
            TheInputHandler = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    private void Start() { }

    // Update is called once per frame
    private void Update() { }

    #region Public methods

    public void LoadSetup(string tag)
    {
        _activeControlSetup.Clear();
        foreach (string control in Settings.Data.Controls.Keys)
        {
            if (control.StartsWith(tag) && control.Length > tag.Length)
            {
                // Skips the tag and the one character after it, so tag P1 and control P1_Jump give
                // the name Jump. A duplicate resulting name makes Add throw.
                int firstIndex = tag.Length + 1;
                _activeControlSetup.Add(control.Substring(tag.Length + 1, control.Length - firstIndex), Settings.Data.Controls[control]);
            }
        }
    }

    public bool IsDown(string key)
    {
        // An action name missing from the loaded setup throws KeyNotFoundException.
        return Input.GetKeyDown(_activeControlSetup[key]);
    }

    public bool IsUp(string key)
    {
        return Input.GetKeyUp(_activeControlSetup[key]);
    }

    public float GetAxis(string key1, string key2)
    {
        // Key-down lasts one frame, so this returns 1 or -1 only on the frame a key is pressed,
        // and key1 wins when both are pressed.
        if (IsDown(key1)) { return 1f; }
        if (IsDown(key2)) { return -1f; }
        return 0f;
    }

    #endregion
}
