/// <summary>
/// Start boosters, stored as item ids 5 to 7 in IngameDataStorage.UseStartItems (0 = none).
/// </summary>
public enum START_BLOCK_TYPE
{
    ROCKET = 5,
    TNT = 6,
    WILD = 7,
}
