public enum BLOCK_STATE
{
    /// <summary>
    /// Values run from 0 to 3, and default(BLOCK_STATE) is IDLE.
    /// </summary>
    IDLE = 0,
    ON_ATTACK,
    ON_DAMAGE,
    SUPER,
}
