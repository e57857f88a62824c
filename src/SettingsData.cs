/*
 * Holds two copies of the settings: _applied, which is loaded from and saved to PlayerPrefs, and
 * _current, which the property setters change while a menu is open. ApplySettings copies the
 * working values over the applied ones, saves them, rebinds the language, pushes both volumes to
 * SoundManager and raises OnSettingsUpdated; RejectSettings copies the applied values back
 * instead. The constructor also creates the localization manager and the player profile that other
 * code reaches through Settings.Data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's settings, kept through PlayerPrefs. The menus edit a working copy; Apply keeps it,
/// Reject goes back to the applied settings.
/// </summary>
public class SettingsData
{
    public delegate void SettingsUpdated();

    /// <summary>
    /// Raised when settings are applied.
    /// </summary>
    public event SettingsUpdated OnSettingsUpdated;

    /// <summary>
    /// Every field is a value type or a string, so the MemberwiseClone in Copy gives a fully
    /// independent copy; the field initializers are the defaults that Load falls back to and
    /// ResetSettings restores.
    /// </summary>
    private class Values
    {
        public float VolumeSfx = 1f;
        public float VolumeMusic = 1f;
        public float ControlModeRotationSensitivity = 0.5f;
        public bool PinnedStick;
        public bool RightPanelRotate;
        public bool SkipIntro;
        public bool VSync = true;
        public bool DisableFlashes;
        public bool DataLogging;
        public string LanguageCode = "EN";

        public Values Copy()
        {
            return (Values)MemberwiseClone();
        }
    }

    private Values _applied;
    /// <summary>
    /// The working copy: every property setter below writes only here, so nothing is kept until
    /// ApplySettings copies it over.
    /// </summary>
    private Values _current;

    public LocalizationManager LocalizationManager { get; private set; }
    public PlayerProfile PlayerProfile { get; private set; }

    /// <summary>
    /// The key bindings of the control setups, keyed "setup_action"; none ship with the game.
    /// </summary>
    public Dictionary<string, KeyCode> Controls { get; private set; }

    /// <summary>
    /// The applied values are loaded first and the working copy starts as an equal clone of them,
    /// so an unedited menu applies nothing new.
    /// </summary>
    public SettingsData()
    {
        _applied = Load();
        _current = _applied.Copy();
        LocalizationManager = new LocalizationManager();
        PlayerProfile = new PlayerProfile();
        Controls = new Dictionary<string, KeyCode>();
    }

    /// <summary>
    /// Reads and writes go to the working copy, so a menu sees its own unapplied edits.
    /// </summary>
    public float VolumeSfx { get { return _current.VolumeSfx; } set { _current.VolumeSfx = value; } }
    public float VolumeMusic { get { return _current.VolumeMusic; } set { _current.VolumeMusic = value; } }
    public float ControlModeRotationSensitivity { get { return _current.ControlModeRotationSensitivity; } set { _current.ControlModeRotationSensitivity = value; } }
    public bool PinnedStick { get { return _current.PinnedStick; } set { _current.PinnedStick = value; } }
    public bool RightPanelRotate { get { return _current.RightPanelRotate; } set { _current.RightPanelRotate = value; } }
    public bool SkipIntro { get { return _current.SkipIntro; } set { _current.SkipIntro = value; } }
    public bool VSync { get { return _current.VSync; } set { _current.VSync = value; } }
    public bool DisableFlashes { get { return _current.DisableFlashes; } set { _current.DisableFlashes = value; } }
    public bool DataLogging { get { return _current.DataLogging; } set { _current.DataLogging = value; } }

    /// <summary>
    /// The code of the applied language, such as "EN".
    /// </summary>
    public string CurrentLanguageCode { get { return _applied.LanguageCode; } }

    /// <summary>
    /// The localization key of the chosen language's name.
    /// </summary>
    public string CurrentLanguage { get { return "lang_" + _current.LanguageCode.ToLower(); } }

    /// <summary>
    /// Only the exact localized string "true" turns word wrap on; any other value gives false.
    /// </summary>
    public bool DoesCurrentLanguageWordwrap()
    {
        return LocalizationManager.GetValue("language_wordwrap") == "true";
    }

    public void NextLanguage()
    {
        ChangeLanguage(1);
    }

    public void PrevLanguage()
    {
        ChangeLanguage(-1);
    }

    /// <summary>
    /// Steps through LocalizationManager.Languages with wraparound: with three languages, stepping
    /// back from index 0 gives (0 - 1 + 3) % 3 = 2. A code missing from the list gives index -1, so
    /// Next picks the first language and Prev the one before last; the list must not be empty.
    /// </summary>
    private void ChangeLanguage(int step)
    {
        List<string> languages = LocalizationManager.Languages;
        int index = languages.IndexOf(_current.LanguageCode);
        _current.LanguageCode = languages[(index + step + languages.Count) % languages.Count];
    }

    /// <summary>
    /// Keeps the working copy, saves it and tells the listeners.
    /// </summary>
    public void ApplySettings()
    {
        // Copy, save, bind the language, set the volumes, then notify, so listeners see the saved
        // and bound state.
        _applied = _current.Copy();
        Save();
        LocalizationManager.Bind(_applied.LanguageCode);
        SetSfxVolume();
        SetMusicVolume();
        if (OnSettingsUpdated != null)
            OnSettingsUpdated();
    }

    public void RejectSettings()
    {
        // The volumes are set again because SetSfxVolume and SetMusicVolume may have previewed
        // unapplied values from the working copy.
        _current = _applied.Copy();
        SetSfxVolume();
        SetMusicVolume();
    }

    public void ResetSettings()
    {
        // The defaults replace the working copy and are applied and saved at once.
        _current = new Values();
        ApplySettings();
    }

    /// <summary>
    /// Plays the effects at the working volume.
    /// </summary>
    public void SetSfxVolume()
    {
        // Reads the working copy, so calling it after a slider change previews a volume that is
        // not yet applied; reading SoundManager.Instance creates the manager if none exists.
        SoundManager.Instance.SfxVolume = _current.VolumeSfx;
    }

    public void SetMusicVolume()
    {
        SoundManager.Instance.MusicVolume = _current.VolumeMusic;
    }

    private static Values Load()
    {
        // Each key falls back to the Values default when it is not stored; booleans are kept as 1
        // or 0 and any other stored integer reads false. The language is stored under "Language",
        // not the field's name.
        Values v = new Values();
        v.VolumeSfx = PlayerPrefs.GetFloat("VolumeSfx", v.VolumeSfx);
        v.VolumeMusic = PlayerPrefs.GetFloat("VolumeMusic", v.VolumeMusic);
        v.ControlModeRotationSensitivity = PlayerPrefs.GetFloat("ControlModeRotationSensitivity", v.ControlModeRotationSensitivity);
        v.PinnedStick = PlayerPrefs.GetInt("PinnedStick", v.PinnedStick ? 1 : 0) == 1;
        v.RightPanelRotate = PlayerPrefs.GetInt("RightPanelRotate", v.RightPanelRotate ? 1 : 0) == 1;
        v.SkipIntro = PlayerPrefs.GetInt("SkipIntro", v.SkipIntro ? 1 : 0) == 1;
        v.VSync = PlayerPrefs.GetInt("VSync", v.VSync ? 1 : 0) == 1;
        v.DisableFlashes = PlayerPrefs.GetInt("DisableFlashes", v.DisableFlashes ? 1 : 0) == 1;
        v.DataLogging = PlayerPrefs.GetInt("DataLogging", v.DataLogging ? 1 : 0) == 1;
        v.LanguageCode = PlayerPrefs.GetString("Language", v.LanguageCode);
        return v;
    }

    private void Save()
    {
        // Only the applied values are written; PlayerPrefs.Save at the end writes them to disk.
        PlayerPrefs.SetFloat("VolumeSfx", _applied.VolumeSfx);
        PlayerPrefs.SetFloat("VolumeMusic", _applied.VolumeMusic);
        PlayerPrefs.SetFloat("ControlModeRotationSensitivity", _applied.ControlModeRotationSensitivity);
        PlayerPrefs.SetInt("PinnedStick", _applied.PinnedStick ? 1 : 0);
        PlayerPrefs.SetInt("RightPanelRotate", _applied.RightPanelRotate ? 1 : 0);
        PlayerPrefs.SetInt("SkipIntro", _applied.SkipIntro ? 1 : 0);
        PlayerPrefs.SetInt("VSync", _applied.VSync ? 1 : 0);
        PlayerPrefs.SetInt("DisableFlashes", _applied.DisableFlashes ? 1 : 0);
        PlayerPrefs.SetInt("DataLogging", _applied.DataLogging ? 1 : 0);
        PlayerPrefs.SetString("Language", _applied.LanguageCode);
        PlayerPrefs.Save();
    }
}
