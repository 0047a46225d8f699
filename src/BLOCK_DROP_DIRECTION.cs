public enum BLOCK_DROP_DIRECTION
{
    /// <summary>
    /// UNDER is 0, so an unset field holds UNDER; RIGHT is 2.
    /// </summary>
    UNDER = 0,
    LEFT,
    RIGHT,
}
