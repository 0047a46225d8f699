using System.Collections.Generic;

/// <summary>
/// What a match hands to SpecialBlockSpawner to make a special block.
/// </summary>
public class SpecialBlockMakeData
{
    public TileSlot keySlot;
    public List<TileSlot> matchingSlots;
    public int colStreak;
    public int rowStreak;
    public MATCHING_TYPE match_type;
    public string matchingCode;
    public bool isCombo;
}
