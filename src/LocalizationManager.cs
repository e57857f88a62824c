using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The strings of the bound language, from Resources/Localization/CODE (a JSON object of key and
/// text). The languages are the string files present.
/// </summary>
public class LocalizationManager
{
    private const string Folder = "Localization";

    private Dictionary<string, string> _values;

    public bool IsAvailable { get { return _values != null; } }

    public List<string> Languages
    {
        get { return Resources.LoadAll<TextAsset>(Folder).Select(x => x.name).ToList(); }
    }

    public void Bind(string languageCode)
    {
        TextAsset strings = Resources.Load<TextAsset>(Folder + "/" + languageCode);
        if (strings == null)
        {
            Debug.LogError("No strings for language " + languageCode);
            return;
        }
        _values = JsonSerializer.Deserialize<Dictionary<string, string>>(strings.text);
    }

    /// <summary>
    /// The text of the key in the bound language; the key itself when it has none.
    /// </summary>
    public string GetValue(string key)
    {
        if (_values == null)
            Bind(Settings.Data.CurrentLanguageCode);
        string value;
        if (key != null && _values != null && _values.TryGetValue(key, out value))
            return value;
        return key;
    }
}
