/// <summary>
/// Two states; IDLE is zero, so a new field starts idle.
/// </summary>
public enum TNT_DIGGING_STATE
{
    IDLE = 0,
    DIGGING,
}
