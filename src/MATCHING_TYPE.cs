/// <summary>
/// Shape of a match. DEFAULT and FAIL make no special block.
/// </summary>
public enum MATCHING_TYPE
{
    DEFAULT = 0,
    FAIL,
    M_5_BY_1,
    M_1_BY_5,
    M_3_BY_3,
    M_4_BY_1,
    M_1_BY_4,
    M_2_BY_2,
}
