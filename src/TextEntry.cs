/*
 * A text with parameters that writes itself to a save stream as two values, the text and then the
 * parameter array, so LoadGame must read them back in that same order.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// A text with its parameters: an entry of a TextCollection, or a line of the survival story.
/// </summary>
[System.Serializable]
public class TextEntry : ISaveable
{
    [UnityEngine.SerializeField]
    private string _text;
    [UnityEngine.SerializeField]
    private string[] _params;

    public TextEntry()
    {
    }

    public TextEntry(string text, params string[] parameters)
    {
        _text = text;
        _params = parameters;
    }

    public string Text { get { return _text; } }

    /// <summary>
    /// Never null: an unset array reads as empty, so SaveGame writes an empty array and GetParam
    /// gives null past the end.
    /// </summary>
    public string[] Params { get { return _params ?? new string[0]; } }

    public string GetParam(int index)
    {
        return index < Params.Length ? Params[index] : null;
    }

    public void SaveGame(BinaryFormatter bf, FileStream file)
    {
        bf.Serialize(file, _text ?? string.Empty);
        bf.Serialize(file, Params);
    }

    public void LoadGame(BinaryFormatter bf, FileStream file)
    {
        _text = bf.Deserialize(file) as string;
        _params = bf.Deserialize(file) as string[];
    }
}
