/// <summary>
/// Game mode; FULL counts as both a scavenge and a survival game.
/// </summary>
public enum EGameType
{
    FULL,
    SCAVENGE,
    SURVIVAL,
    TUTORIAL,
}
