/*
 * Slot state in which the activated icon is shown. Acting on it advances the first-slot tutorial
 * step and switches the slot to IconSelectConfirm.
 */
using UnityEngine;
using UnityEngine.UI;

using Unity.Notifications.Android;
using ICSharpCode.SharpZipLib.Zip;

using NorlaNex;
using NorlaNex.Pooling;

public class UISlot_IconActivated : UISlotBase
{
    public UISlot_IconActivated(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState)
        : base(slotItem, slotState)
    {
    }

    public override void OnEnter()
    {
        uiSlotItem.goIconActivated.SetActive(true);
        uiSlotItem.goIconSelectable.SetActive(false);
        uiSlotItem.slotButton.enabled = true;
    }

    public override void OnAction()
    {
        TutorialManager.Instance.MoveNextStep(Enum_TutorialCode.FirstSlot);
        uiSlotItem.ChangeState(EnumEpisodeSlotState.IconSelectConfirm);
        // The state is changed before UIOpen, so the slot opens already in IconSelectConfirm.
        uiSlotItem.UIOpen();
    }
}
