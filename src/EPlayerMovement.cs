/// <summary>
/// Player movement control schemes, numbered from zero in declared order.
/// </summary>
public enum EPlayerMovement
{
    KEYBOARD_MOUSE,
    KEYBOARD,
    GAMEPAD,
    TOUCH_ANALOGUE,
    TOUCH_DIGITAL,
}
