/*
 * Slot state after an item has been chosen. It shows the decoration when a sprite exists. Acting
 * on it while the selection window is closed returns to ItemSelectable, and acting on it while the
 * window is open closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

using Unity.Notifications.Android;
using ICSharpCode.SharpZipLib.Zip;

using NorlaNex;
using NorlaNex.Pooling;

public class UISlot_ItemSelected : UISlotBase
{
    /// <summary>
    /// Starts at 0, so confirming without any preview in this state saves index 0.
    /// </summary>
    int nLastSelectedIdx = 0;

    public UISlot_ItemSelected(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState)
        : base(slotItem, slotState)
    {

    }

    public override void OnEnter()
    {
        uiSlotItem.onSelectWindowSelectionEvent = OnSelectObject;
        uiSlotItem.goIconActivated.SetActive(false);
        uiSlotItem.goIconSelectable.SetActive(false);
        // The decoration is shown only when a sprite is already assigned, so it never appears as
        // an empty image.
        if (uiSlotItem.decorationImage.sprite != null)
        {
            uiSlotItem.decorationImage.enabled = true;
        }
        uiSlotItem.slotButton.enabled = true;
    }

    public override void OnAction()
    {
        if (false == uiSlotItem.IsOpenSelectWindow())
        {
            uiSlotItem.ChangeState(EnumEpisodeSlotState.ItemSelectable);
        }
        else
        {
            uiSlotItem.CloseSelectWindow();
        }
    }

    void OnSelectObject(int idx)
    {
        if (idx == -1)
        {
            uiSlotItem.SetSlotAsDefaultState();
        }
        else if (idx == 999)
        {
            // Unlike ItemSelectable, this saves with the full price every time, without a cutscene
            // or a same-item check.
            DataManager.EpisodeProgress.SetCurrentEpisodeSlotItem(uiSlotItem.MySlotInfo.SlotIndex, nLastSelectedIdx, uiSlotItem.MySlotInfo.price);
        }
        else
        {
            nLastSelectedIdx = idx;
            uiSlotItem.SetSlotImage(idx);
        }
    }

    public override void OnExit(StateMachine.Enum_TransitionState exitState)
    {
        uiSlotItem.onSelectWindowSelectionEvent = null;
    }
}
