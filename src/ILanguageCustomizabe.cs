/// <summary>
/// Implemented by objects that adjust themselves to a given language code.
/// </summary>
public interface ILanguageCustomizabe
{
    void LanguageCustomize(string languageCode);
}
