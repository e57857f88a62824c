/// <summary>
/// Stage of the game in play, stored as GameSessionData.CurrentGameStage.
/// </summary>
public enum ECurrentGameStage
{
    NONE,
    CONCLUSION,
}
