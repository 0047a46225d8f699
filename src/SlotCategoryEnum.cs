/// <summary>
/// DecorationItemSlotInfo.slotCategory: 0 wood (목재), 1 demolition (철거).
/// </summary>
public enum SlotCategoryEnum : byte
{
    Wood = 0,
    Demolition = 1,
}
