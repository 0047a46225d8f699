/// <summary>
/// The only member, ITEM, is zero, the default of any such field.
/// </summary>
public enum TURN_STARTER
{
    ITEM = 0,
}
