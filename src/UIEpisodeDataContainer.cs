/*
 * Builds the lobby view of one episode. LoadEpsodeData clears the old slots, loads the episode
 * asset, plays the prologue cutscene if it is due (with a first-slot tutorial in one case), then
 * spawns a UIEpisodeSlotItem for each decoration slot. slotPriority is the shared state:
 * UpdateSlotPriority recomputes which unselected slots may be placed now, and each slot asks
 * AbleToBePlaced through a callback when it resets. Slots call back SlotSelected on click and
 * ConfirmSlotItem after a purchase, which refreshes priorities, resets all slots and queues the
 * epilogue and reward popup once the episode allows it.
 */
using NorlaNex.Popup;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using StateMachine;
using System;

public class UIEpisodeDataContainer : MonoBehaviour
{
    [SerializeField]
    Image mainBG;
    [SerializeField]
    private EpisodeData episodeData;
    [SerializeField]
    UICutscene uiCutscene;
    [SerializeField]
    UIBluePrintEffect bluePrintEffect;

    UISlotItemSelectWindow slotSelectWindow;

    public GameObject prefSlotItem;

    public List<UIEpisodeSlotItem> mySlotList;
    public List<int> slotPriority;

    public void LoadEpsodeData(int nEpisodeNo, int nEpisodeSubNo, UISlotItemSelectWindow selectWindow)
    {
        slotSelectWindow = selectWindow;

        ClearAllData();

        // For episode 1, sub 2 the path is EpisodeData/EpisodeData001-2, because the episode
        // number is zero-padded to three digits.
        string strPath = $"EpisodeData/EpisodeData{nEpisodeNo:D3}-{nEpisodeSubNo}";
        episodeData = Resources.Load<EpisodeData>(strPath);
        DataManager.EpisodeProgress.SetCurrentEpisodeData(ref episodeData);

        mainBG.sprite = episodeData.spriteMainBG;
        mainBG.enabled = mainBG.sprite == null ? false : true;

        // Must run before GenerateSlots, because each new slot's Init resets its state, and that
        // reads slotPriority through AbleToBePlaced.
        UpdateSlotPriority();
        
        // The tutorial branch needs the prologue pending, the FirstSlot tutorial available and the
        // literal episode code 10011. Otherwise a pending prologue plays alone, and when there is
        // none the lobby objects are shown.
        if (DataManager.EpisodeProgress.PlayPrologueCutscene() &&
            TutorialManager.Instance.TutorialAvailibilityCheck(Enum_TutorialCode.FirstSlot) &&
            DataManager.EpisodeProgress.currentEpisodeCode == 10011)
        {
            // Keeps only the first priority entry so that a single slot is placeable during the
            // tutorial. The list needs at least one entry here, since an empty list gives
            // RemoveRange a negative count and it throws.
            slotPriority.RemoveRange(1, slotPriority.Count - 1);

            PlayPrologueEffect(() =>
            {
                DataManager.EpisodeProgress.SetAsPlayedPrologueCutscene();
                UILobbyMain.Instance.HideObjects();
                // The tutorial targets the slot at list index 17, so the episode needs at least 18
                // slots.
                mySlotList[17].gameObject.AddComponent<TutorialObjectTag>().targetTutorialCode = Enum_TutorialCode.FirstSlot;
                TutorialManager.Instance.CreateTutorial(Enum_TutorialCode.FirstSlot, mySlotList[17].gameObject);
                TutorialManager.Instance.TutorialStart(Enum_TutorialCode.FirstSlot, OnFirstSlotTutorialCallBack);
            });

        }
        else if (DataManager.EpisodeProgress.PlayPrologueCutscene())
        {
            PlayPrologueEffect( () =>
            {
                DataManager.EpisodeProgress.SetAsPlayedPrologueCutscene();
            });
        }
        else
        {
            UILobbyMain.Instance.ShowObjects();
        }

        GenerateSlots(episodeData.listDecorationSlots, selectWindow);
        bluePrintEffect.SetImage(episodeData.blutprintImg);
    }

    void OnFirstSlotTutorialCallBack()
    {

    }

    /// <summary>
    /// Destroys the previous slot objects and resets the data and background, so repeated loads
    /// don't stack slots on top of each other.
    /// </summary>
    void ClearAllData()
    {
        for(int i=0; i<mySlotList.Count; i++)
        {
            Destroy(mySlotList[i].gameObject);
        }

        mySlotList.Clear();
        slotPriority.Clear();
        episodeData = null;
        mainBG.sprite = null;
        mainBG.enabled = false;
    }


    private void GenerateSlots(List<DecorationItemSlot> listSlots, UISlotItemSelectWindow selectWindow)
    {
        // listIdx holds the SlotIndex values sorted by layerPriority, and each is used as an index
        // back into listSlots. Slots therefore spawn in layer order, and later siblings draw on
        // top. Example: layerPriority 2,0,1 with SlotIndex 0,1,2 gives listIdx [1,2,0].
        var listIdx = listSlots.OrderBy(v=> v.layerPriority).Select(x => x.SlotIndex).ToList();
        mySlotList = new List<UIEpisodeSlotItem>();

        for (int i = 0; i < listSlots.Count; i++)
        {
            var uiSlot = Instantiate(prefSlotItem, transform).GetComponent<UIEpisodeSlotItem>();
            // i, the spawn order, is the index the slot reports back through SlotSelected, so it
            // matches the slot's position in mySlotList.
            uiSlot.Init(listSlots[listIdx[i]], selectWindow, uiCutscene, SlotSelected, i, AbleToBePlaced, ConfirmSlotItem);
            mySlotList.Add(uiSlot);
        }
    }


    private void UpdateSlotPriority()
    {
        // While a tutorial is running, every refresh advances the FirstSlot tutorial by one step.
        if( TutorialManager.Instance.IsTutorialInProgress)
        {
            TutorialManager.Instance.MoveNextStep(Enum_TutorialCode.FirstSlot);
        }

        Debug.Log("UpdateSlotPriority 호출 목록 갱신한다.");

        // Lazy query of the priority_1 groups whose root slot (priority_2 == 0) is still
        // unselected. It is re-evaluated on each Contains call below.
        IEnumerable<int> listMotherPriority = episodeData.listDecorationSlots
            .Where(v => v.priority_2 == 0 && v.GetCurrentSelectedItemIdx < 0)
            .Select(v => v.priority_1);
        
        // Keeps unselected slots, but within a group whose root is unselected only the root
        // passes. Example: in group 3, with (3,0) and (3,1) both free, only (3,0) is kept. Once
        // (3,0) is selected, (3,1) and the rest of group 3 become eligible. The result is ordered
        // by priority_1, then priority_2, then slotID.
        var refreshedSlotPriotiry =
            episodeData.listDecorationSlots
            .Where(v => 
            v.GetCurrentSelectedItemIdx < 0 && 
            ((listMotherPriority.Contains(v.priority_1) && v.priority_2 == 0) || (!listMotherPriority.Contains(v.priority_1))))
            .OrderBy(v => v.priority_1)
            .ThenBy(v => v.priority_2)
            .ThenBy(s=>s.slotID)
            .Select(v => v.slotID);

        slotPriority = refreshedSlotPriotiry.ToList();
        
        // At most SlotItemShowingNum slots are offered at once. The limit drops to one when the
        // first slot is the literal id 1001113 or a demolition slot.
        int nArrSize = DefineValues.SlotItemShowingNum;
        if (slotPriority.Count > 0)
        {
            if(slotPriority[0] == 1001113)
            {
                nArrSize = 1;
            }
            else
            {
                // The last two digits of the slotID give a one-based position. For example, slotID
                // 1001205 gives 5 - 1 = 4 as the index into listDecorationSlots.
                int nIdx = (slotPriority[0] % 100) - 1;
                if (episodeData.listDecorationSlots[nIdx].IsDemolitionSlot())
                {
                    nArrSize = 1;
                }
            }
        }

        if (slotPriority.Count > nArrSize)
        {
            slotPriority.RemoveRange(nArrSize, slotPriority.Count - nArrSize);
        }
    }

    /// <summary>
    /// Called by a slot after its purchase cutscene. Priorities are refreshed first, then every
    /// slot is reset (-1 excludes none), so each slot picks its state from the new list.
    /// </summary>
    public void ConfirmSlotItem()
    {
        UpdateSlotPriority();
        SetAsDefaultStateIfThereIsSelectedSlot(-1);

        if (DataManager.EpisodeProgress.IsAbleToPlayEpilogueCutscene())
        {
            PlayEpilogueEffect();
        }
    }

    public bool AbleToBePlaced(int nItemID)
    {
        if (slotPriority.Contains(nItemID))
        {
            return true;
        }

        return false;
    }

    public void SlotSelected(int nSlotIdx)
    {
        // If another slot was selected, this click only deselects it and closes the item window.
        // The clicked slot opens on a later click.
        if (SetAsDefaultStateIfThereIsSelectedSlot(nSlotIdx))
        {
            slotSelectWindow.Close();
            UILobbyMain.Instance.ShowObjects();
            return;
        }
            
        for (int i=0; i < mySlotList.Count; i++)
        {
            if (i == nSlotIdx)
            {
                mySlotList[i].ClickCurrentState();
            }
            else
            {
                mySlotList[i].SetSlotAsDefaultState();
            }
        }
    }

    /// <summary>
    /// Resets every slot except nSlotIdx and reports whether any of them was selected, meaning in
    /// the IconSelectConfirm or ItemSelectable state.
    /// </summary>
    private bool SetAsDefaultStateIfThereIsSelectedSlot(int nSlotIdx)
    {
        bool isWasSelected = false;
        for (int i = 0; i < mySlotList.Count; i++)
        {
            if (i != nSlotIdx)
            {
                if (mySlotList[i].IsNowSelected())
                {
                    isWasSelected = true;
                }

                mySlotList[i].SetSlotAsDefaultState();
            }
        }

        return isWasSelected;
    }

    public void PlayPrologueEffect(Action callBack = null)
    {
        Debug.Log("처음으로 에피소드 열림. 연출 해야되지 않겠니? ");

        uiCutscene.SetCutSceneInfo(episodeData.cutscenePrologue);
        uiCutscene.UIOpen();

        // The optional callback is queued on the cutscene after it opens.
        if (callBack != null)
        {
            uiCutscene.AddNextOrPlay(callBack);
        }
    }
    public void PlayEpilogueEffect()
    {
        Debug.Log("마지막 슬롯 배치됨. 연출 해야되지 않겠니? 이거 false 면 안됨 : " + DataManager.EpisodeProgress.IsAbleToPlayEpilogueCutscene());

        // Queued behind any running cutscene: opens the epilogue and marks it played, then queues
        // the reward popup. Closing that popup moves to the next episode and opens episode
        // selection.
        uiCutscene.AddNextOrPlay(() =>
        {
            uiCutscene.SetCutSceneInfo(episodeData.cutsceneEpilogue);
            uiCutscene.UIOpen();

            Debug.Log("EpisodeRewardPopup OnComplete.");
            DataManager.EpisodeProgress.SetAsPlayedEpilogueCutscene();

            uiCutscene.AddNextOrPlay(() =>
            {
                PopupManager.Instance.ShowPopup(PopupLibrary.Instance.EpisodeRewardPopup, true, false, false, null, true).GetComponent<EpisodeRewardPopup>().OnPopupClosedAction = () =>
                {
                    DataManager.EpisodeProgress.MoveToNextEpisode();
                    FindObjectOfType<LobbyScene>().OnOpenEpisodeSelect();
                };
            });
        });
    }

    public void OnClickBackground()
    {
        // Background clicks are ignored during a tutorial; otherwise every registered back-button
        // handler runs.
        if (TutorialManager.Instance.IsTutorialInProgress)
            return;

        BackButtonHandler.Instance.ExecuteAll();
    }
}
