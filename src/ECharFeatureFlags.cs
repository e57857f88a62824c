/// <summary>
/// Character states as combinable bit flags; NONE, zero, means none set.
/// </summary>
[System.Flags]
public enum ECharFeatureFlags
{
    NONE = 0,
    CRAZY = 1,
    DEAD = 2,
    FATIGUED = 4,
    HURT = 8,
    PROGRESS = 16,
    SICK = 32,
    TIRED = 64,
}
