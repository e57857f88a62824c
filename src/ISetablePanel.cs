/// <summary>
/// Implemented by panels that are handed a MenuControl through Set.
/// </summary>
public interface ISetablePanel
{
    void Set(MenuControl menuControl);
}
