/// <summary>
/// Steps of one turn; GameManager keeps one IFlowController per value. MatchingController never
/// assigns its value, so MATCHING must be the default (0).
/// </summary>
public enum LOGIC_SEQUENCE
{
    MATCHING = 0,
    MIX_BLOCK_MAKE,
    SPECIAL_BLOCK_MAKE,
    SPECIAL_BLOCK,
    DROP,
    SHUFFLE,
    LEVEL_RESULT_CHECK,
    TURNCOMPLETE,
}
