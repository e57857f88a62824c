/// <summary>
/// How a game ended; ClearConclusionData resets a conclusion's Resolution to NONE.
/// </summary>
public enum EGameResolution
{
    NONE,
    ARMY_RESCUE,
    RECONSTRUCTION,
    RAIDERS,
}
