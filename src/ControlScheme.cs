/// <summary>
/// How the player steers the bike.
/// </summary>
public enum ControlScheme
{
    Buttons2,
    Buttons1,
    TiltToRotate,
    DragToRotate,
    RotateAutomatically
}
