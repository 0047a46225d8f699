/// <summary>
/// Five input states numbered 0 to 4; DEFAULT is the default value.
/// </summary>
public enum INPUT_STATE
{
    DEFAULT = 0,
    LOCK,
    ITEM,
    FINALE,
    ANDROID_BACK_BUTTON,
}
