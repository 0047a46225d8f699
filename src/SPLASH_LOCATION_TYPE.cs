/// <summary>
/// Five values numbered 0 to 4; ONLY is the default value.
/// </summary>
public enum SPLASH_LOCATION_TYPE
{
    ONLY = 0,
    MID,
    BRIDGE,
    TOP,
    BOTTOM,
}
