/*
 * Exposes the application version and the settings object shared game-wide.
 */
using UnityEngine;

public static class Settings
{
    public static string Version { get { return Application.version; } }

    public static SettingsData Data = new SettingsData();
}
