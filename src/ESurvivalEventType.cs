/// <summary>
/// Survival event kinds, with NONE as the default zero value.
/// </summary>
public enum ESurvivalEventType
{
    NONE,
    PEACE_EVENT,
    EXPEDITION_EVENT,
    YES_NO_EVENT,
    ITEM_EVENT,
}
