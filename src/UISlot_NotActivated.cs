/*
 * Initial slot state that hides both icons while leaving the slot button clickable.
 */
using UnityEngine;
using UnityEngine.UI;

using Unity.Notifications.Android;
using ICSharpCode.SharpZipLib.Zip;

using NorlaNex;
using NorlaNex.Pooling;

public class UISlot_NotActivated : UISlotBase
{
    public UISlot_NotActivated(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState)
        : base(slotItem, slotState)
    {

    }

    public override void OnEnter()
    {
        uiSlotItem.goIconActivated.SetActive(false);
        uiSlotItem.goIconSelectable.SetActive(false);
        uiSlotItem.slotButton.enabled = true;
    }
}
