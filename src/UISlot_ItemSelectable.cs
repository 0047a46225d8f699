/*
 * Slot state for choosing an item in the selection window. Each selection index previews that
 * item. -1 restores the default slot and shows the lobby. 999 confirms the preview, optionally
 * plays a cutscene, saves the choice, and moves to ItemSelected. Demolition slots skip the window
 * and confirm at once.
 */
using UnityEngine;
using UnityEngine.UI;

using Unity.Notifications.Android;
using ICSharpCode.SharpZipLib.Zip;

using NorlaNex;
using NorlaNex.Pooling;

public class UISlot_ItemSelectable : UISlotBase
{
    DeleBoolReturnType playCutscene = null;

    /// <summary>
    /// The last previewed item index, which is the value saved when the choice is confirmed.
    /// </summary>
    int nLastSelectedIdx = 0;

    public UISlot_ItemSelectable(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState, DeleBoolReturnType playCutscene)
        : base(slotItem, slotState)
    {
        this.playCutscene = playCutscene;
    }

    public override void OnEnter()
    {
        uiSlotItem.onSelectWindowSelectionEvent = OnSelectObject;
        uiSlotItem.goIconActivated.SetActive(false);
        uiSlotItem.goIconSelectable.SetActive(false);
        if (uiSlotItem.MySlotInfo.IsDemolitionSlot())
        {
            // nLastSelectedIdx is set to 99 first, so this confirm saves the demolition item.
            nLastSelectedIdx = 99;
            // Confirmation runs before the image is set, so the save and the move to ItemSelected
            // happen first.
            OnSelectObject(999);
            uiSlotItem.SetSlotImage(99);
        }
        else
        {
            uiSlotItem.slotButton.enabled = true;
            uiSlotItem.OpenSelectWindow();
        }
        UILobbyMain.Instance.HideObjects();
    }

    public override void OnAction()
    {
        if (!uiSlotItem.IsOpenSelectWindow())
        {
            uiSlotItem.OpenSelectWindow();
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
            UILobbyMain.Instance.ShowObjects();
        }
        else if (idx == 999)
        {
            bool isPlayedCutscene = false;
            int finalPrice = uiSlotItem.MySlotInfo.price;
            if (playCutscene != null)
            {
                // The callback receives 999 and reports whether a cutscene actually played.
                isPlayedCutscene = playCutscene(idx);
            }

            // Without a cutscene the lobby is shown here, and the choice is saved with price 0.
            // For example, a slot priced 300 saves 300 only if a cutscene played, and 0 otherwise.
            if (isPlayedCutscene == false)
            {
                UILobbyMain.Instance.ShowObjects();
                finalPrice = 0;
            }

            // A save happens only when the confirmed index differs from the one already stored for
            // the slot.
            if (nLastSelectedIdx != uiSlotItem.MySlotInfo.GetCurrentSelectedItemIdx)
            {
                DataManager.EpisodeProgress.SetCurrentEpisodeSlotItem(uiSlotItem.MySlotInfo.SlotIndex, nLastSelectedIdx, finalPrice);
            }

            // 아이콘 보이기 및 필요 작업 등록.
            uiSlotItem.ChangeState(EnumEpisodeSlotState.ItemSelected);
        }
        else
        {
            nLastSelectedIdx = idx;
            uiSlotItem.SetSlotImage(idx);
        }
    }

    public override void OnExit(StateMachine.Enum_TransitionState exitState)
    {
        // Unhooked on exit so that selection events do not reach a state that is no longer active.
        uiSlotItem.onSelectWindowSelectionEvent = null;
    }
}
