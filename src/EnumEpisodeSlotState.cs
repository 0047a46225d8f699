/// <summary>
/// States of an episode decoration slot; the int value is the UIFSM state id.
/// </summary>
public enum EnumEpisodeSlotState
{
    NotActivated = 0,
    IconActivated,
    IconSelectConfirm,
    ItemSelectable,
    ItemSelected,
}
