using UnityEngine;

/// <summary>
/// The player's settings, kept through PlayerPrefs.
/// </summary>
public class SettingsData
{
    public bool SkipIntro
    {
        get { return PlayerPrefs.GetInt("SkipIntro", 0) == 1; }
        set { PlayerPrefs.SetInt("SkipIntro", value ? 1 : 0); }
    }
}
