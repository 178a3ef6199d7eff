/// <summary>
/// State of one touch in a frame (TouchData).
/// </summary>
public enum TouchState
{
    Null,
    Down,
    Stay,
    Up,
    Exit
}
