/// <summary>
/// Three UI states numbered 0 to 2; USE is the default value.
/// </summary>
public enum INGAME_HARD_ITEM_UI_STATE
{
    USE = 0,
    LOCK,
    BUY,
}
