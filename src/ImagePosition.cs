/// <summary>
/// Corner of the screen; the values are the ones UIDragDrop switches on.
/// </summary>
public enum ImagePosition
{
    LEFT_DOWN = 0,
    RIGHT_DOWN = 1,
    RIGHT_UP = 2,
    LEFT_UP = 3,
}
