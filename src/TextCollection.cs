using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Texts chosen by parameters, from Resources/Texts. Each entry's text is a localization key.
/// </summary>
public class TextCollection : ScriptableObject
{
    [SerializeField]
    private List<TextEntry> _entries = new List<TextEntry>();

    /// <summary>
    /// A random text among the entries that fit: with constParams, the entries whose parameters are
    /// exactly those; with singleParam, the entries of that one parameter; with modParameters, the
    /// entries whose parameters are all among them, the most specific first.
    /// </summary>
    public string GetParametrisedEntry(List<string> modParameters, string singleParam, string[] constParams, bool localized)
    {
        IEnumerable<TextEntry> fitting;
        if (constParams != null)
            fitting = _entries.Where(e => e.Params.Length == constParams.Length && !constParams.Except(e.Params).Any());
        else if (singleParam != null)
            fitting = _entries.Where(e => e.Params.Length == 1 && e.Params[0] == singleParam);
        else if (modParameters != null)
        {
            fitting = _entries.Where(e => e.Params.All(modParameters.Contains));
            int best = fitting.Select(e => e.Params.Length).DefaultIfEmpty(0).Max();
            fitting = fitting.Where(e => e.Params.Length == best);
        }
        else
            return string.Empty;
        TextEntry[] found = fitting.ToArray();
        if (found.Length == 0)
            return string.Empty;
        string text = found[Random.Range(0, found.Length)].Text;
        return localized ? Settings.Data.LocalizationManager.GetValue(text) : text;
    }

    public TextEntry GetRandomText()
    {
        return _entries.Count > 0 ? _entries[Random.Range(0, _entries.Count)] : null;
    }
}
