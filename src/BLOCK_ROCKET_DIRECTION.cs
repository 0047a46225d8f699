/// <summary>
/// COL is 0 and ROW is 1: the rocket code character and the "R0"/"R1" effect names use these
/// numbers.
/// </summary>
public enum BLOCK_ROCKET_DIRECTION
{
    COL = 0,
    ROW = 1,
}
