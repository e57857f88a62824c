/// <summary>
/// A text with its parameters: an entry of a TextCollection, or a line of the survival story.
/// </summary>
[System.Serializable]
public class TextEntry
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

    public string[] Params { get { return _params ?? new string[0]; } }

    public string GetParam(int index)
    {
        return index < Params.Length ? Params[index] : null;
    }
}
