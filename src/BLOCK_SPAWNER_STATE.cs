public enum BLOCK_SPAWNER_STATE
{
    /// <summary>
    /// IDLE is 0, so a default spawner state reads as IDLE.
    /// </summary>
    IDLE = 0,
    LOCK,
}
