/// <summary>
/// Drop state of a block; IDLE means settled.
/// </summary>
public enum BLOCK_DROP_STATE
{
    IDLE = 0,
    DROP,
    BOUNCE,
    PAUSE,
}
