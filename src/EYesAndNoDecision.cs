/// <summary>
/// A yes-or-no answer; NONE is the default zero value before either.
/// </summary>
public enum EYesAndNoDecision
{
    NONE,
    YES,
    NO,
}
