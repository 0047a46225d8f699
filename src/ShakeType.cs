/// <summary>
/// Board shake kinds; a field of the serialized ShakeInfo.
/// </summary>
public enum ShakeType
{
    ROCKET = 0,
    ROCKET_LR,
    TNT,
    TNT_X_TNT,
    TNT_X_ROCKET,
    UFO,
    UFO_X_UFO,
}
