public enum BRICK_POS_TYPE
{
    /// <summary>
    /// ONLY is 0 and the default; LEFT is 2 and RIGHT is 3.
    /// </summary>
    ONLY = 0,
    MID,
    LEFT,
    RIGHT,
}
