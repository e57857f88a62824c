/// <summary>
/// Event initializer kinds, with NONE as the default zero value.
/// </summary>
public enum EEventInitializer
{
    NONE,
    TRADE_BARTER,
}
