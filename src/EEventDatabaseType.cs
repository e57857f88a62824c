/// <summary>
/// Event database kinds, numbered from zero in their declared order.
/// </summary>
public enum EEventDatabaseType
{
    CUSTOM,
    STORY,
    REGULAR,
    PEACE,
    POST_EXPEDITIONS,
    ABSENCE,
}
