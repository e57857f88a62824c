/// <summary>
/// Difficulty choice; GetCurrentDifficulty maps any value but EASY or HARD to Normal.
/// </summary>
public enum EGameDifficulty
{
    NONE,
    EASY,
    NORMAL,
    HARD,
}
