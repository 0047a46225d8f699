/*
 * One decoration slot in the episode view, driven by a five-state UIFSM whose states each hold
 * this item. Init stores the slot data and the container's callbacks, places the icon, builds the
 * state machine and picks a starting state. SetSlotAsDefaultState is the shared reset that chooses
 * ItemSelected, IconActivated or NotActivated. Clicks go up through onSelected to the container,
 * which calls back ClickCurrentState, and the item select window reports choices through
 * OnSelectObject.
 */
using NorlaNex.Pooling;
using StateMachine;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEpisodeSlotItem : UIObjectWithEffectBase
{
    public GameObject goIconActivated;
    public GameObject goIconSelectable;
    /// <summary>
    /// Position in the container's slot list, reported back through onSelected. It stays -1 until
    /// Init.
    /// </summary>
    int slotItemListIndex = -1;

    public Image slotIcon;
    public Image slotIconDrag;
    public Image decorationImage;
    public Button slotButton;

    public Text textItemName;
    public Text textPrice;

    Action<int> onSelected;
    Action onConfirmSlotItem;
    DeleBoolReturnType onAbleToBePlaced;
    DecorationItemSlot mySlotInfo;

    StateMachine.UIFSM fsm;
    UISlotItemSelectWindow uiSlotItemSelectWindow;

    UICutscene uiCutscene;

    public DecorationItemSlot MySlotInfo { get {return mySlotInfo; } }
    /// <summary>
    /// Reads the state ID of the machine's current state, so it is only valid after Init has built
    /// fsm.
    /// </summary>
    private EnumEpisodeSlotState currentState { get { return (EnumEpisodeSlotState)fsm.CurrentState.StateID; }}


    public Action<int> onSelectWindowSelectionEvent;

    public override void Awake()
    {
        base.Awake();   
    }

    /// <summary>
    /// Must run before any call that touches fsm or mySlotInfo. The container calls it right after
    /// instantiating the prefab.
    /// </summary>
    public void Init(DecorationItemSlot slotInfo, UISlotItemSelectWindow selectWindow, UICutscene uiCutscene, Action<int> onSelected, int nSlotItemListIndex, DeleBoolReturnType onAbleToBePlaced, Action onConfirmSlotItem)
    {
        mySlotInfo = slotInfo;
        slotItemListIndex = nSlotItemListIndex;

        this.onSelected = onSelected;
        this.onConfirmSlotItem = onConfirmSlotItem;
        this.onAbleToBePlaced = onAbleToBePlaced;
        this.uiSlotItemSelectWindow = selectWindow;

        transform.localPosition = slotInfo.iconPos;

        textItemName.text = slotInfo.itemName;
        textPrice.text = slotInfo.price.ToString();

        // If the atlas has no sprite for the category, the prefab's own icon sprites are kept.
        Sprite slotTypeImage = slotInfo.slotAtlas.GetSprite(GlobalFunctions.GetSlotTypeImageName(slotInfo.slotCategory));
        if(slotTypeImage != null)
        {
            this.slotIcon.sprite = slotTypeImage;
            this.slotIconDrag.sprite = slotTypeImage;
        }

        this.uiCutscene = uiCutscene;

        fsm = new UIFSM();
        fsm.AddState(new UISlot_NotActivated(this, EnumEpisodeSlotState.NotActivated));
        fsm.AddState(new UISlot_IconActivated(this, EnumEpisodeSlotState.IconActivated));
        fsm.AddState(new UISlot_IconSelectConfirm(this, EnumEpisodeSlotState.IconSelectConfirm));
        // Only the ItemSelectable state receives PlayCutscene, the hook that shows the purchase
        // cutscene.
        fsm.AddState(new UISlot_ItemSelectable(this, EnumEpisodeSlotState.ItemSelectable, PlayCutscene));
        fsm.AddState(new UISlot_ItemSelected(this, EnumEpisodeSlotState.ItemSelected));

        SetSlotAsDefaultState();
    }


    /// <summary>
    /// Returns false when the slot is already purchased or has no cutscene. After a purchase the
    /// cutscene reference is dropped, so this call and every later one return false. Otherwise
    /// onConfirmSlotItem is queued to run after the cutscene.
    /// </summary>
    public bool PlayCutscene(int nIdx)
    {
        // 이미 획득한 상태면 보여주지 않음
        if (IsPurchaced())
        {
            uiCutscene = null;
        }

        if (uiCutscene == null)
            return false;

        uiCutscene.SetCutSceneInfo(mySlotInfo.cutscene);
        uiCutscene.UIOpen();

        uiCutscene.AddNextOrPlay(onConfirmSlotItem);
        return true;
    }

    private bool IsPurchaced()
    {
        // A selected item index of 0 or more means the slot has been bought.
        return mySlotInfo.GetCurrentSelectedItemIdx >= 0;
    }

    public void SetSlotAsDefaultState()
    {
        if (mySlotInfo == null)
        {
            Debug.LogError("this.mySlotInfo is null");
        }

        decorationImage.sprite = mySlotInfo.GetSlotDecorationImage();
        // The animated object for the current selection is spawned first, so it counts even when
        // there is no sprite.
        bool wasSpawned = SpawnAnimatedObject(mySlotInfo.GetCurrentSelectedItemIdx);

        if (decorationImage.sprite == null)
        {
            decorationImage.enabled = false;

            // A demolition slot with no decoration image stays NotActivated, whatever its purchase
            // or priority.
            if (MySlotInfo.IsDemolitionSlot())
            {
                ChangeState(EnumEpisodeSlotState.NotActivated);
                return;
            }

            // With neither a sprite nor a spawned animation, leftover animated children are
            // removed.
            if (wasSpawned == false)
            {
                ClearAllAnimatedObj();
            }
        }
        else
        {
            decorationImage.enabled = true;
            decorationImage.SetNativeSize();
        }


        // Purchased slots go to ItemSelected, unpurchased slots in the container's priority list
        // go to IconActivated, and all others go to NotActivated.
        if (IsPurchaced())
        {
            ChangeState(EnumEpisodeSlotState.ItemSelected);
        }
        else if(onAbleToBePlaced(MySlotInfo.slotID))
        {
            ChangeState(EnumEpisodeSlotState.IconActivated);
        }
        else
        {
            ChangeState(EnumEpisodeSlotState.NotActivated);
        }
    }

    private bool SpawnAnimatedObject(int nIdx)
    {
        // Spawning replaces any animated children under the decoration image. When the item has no
        // animation object, the method returns false and leaves the existing children in place.
        GameObject animatedObj = mySlotInfo.TryGetAnimationObj(nIdx);
        if (animatedObj != null)
        {
            ClearAllAnimatedObj();
            animatedObj.Spawn(Vector3.zero, decorationImage.transform);
            return true;
        }

        return false;
    }

    private void ClearAllAnimatedObj()
    {
        int nChildCount = decorationImage.transform.childCount;
        if (nChildCount == 0)
        {
            return;
        }

        // Destroy is deferred to the end of the frame, so childCount and the child indexes stay
        // valid while the loop runs.
        for (int i = 0; i < nChildCount; i++)
        {
            Destroy(decorationImage.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Previews item idx by spawning its animation and showing its sprite. Without a sprite the
    /// image is hidden and the close animation is skipped.
    /// </summary>
    public void SetSlotImage(int idx)
    {
        SpawnAnimatedObject(idx);

        Sprite slotImg = mySlotInfo.GetSlotDecorationImage(idx);

        if (slotImg == null)
        {
            decorationImage.enabled = false;
            return;
        }
        else
        {
            decorationImage.enabled = true;
            decorationImage.sprite = slotImg;
            decorationImage.SetNativeSize();
        }

        this.PlayCloseAnimation(null);
    }



    public bool IsOpenSelectWindow()
    {
        // The window call also closes the window when it is open for a different slot.
        return uiSlotItemSelectWindow.IsOpen(mySlotInfo.SlotIndex);
    }

    public void OpenSelectWindow()
    {
        uiSlotItemSelectWindow.OpenSlotItemSelectWindow(mySlotInfo, OnSelectObject);
    }

    public void CloseSelectWindow()
    { 
        uiSlotItemSelectWindow.OnCancelButton();
    }

    public void ChangeState(EnumEpisodeSlotState newState)
    {
        fsm.Transition((int)newState);
    }

    public void OnClickIcon()
    {
        // During a tutorial, clicks on a NotActivated slot are dropped; otherwise the container
        // decides through SlotSelected.
        if (TutorialManager.Instance.IsTutorialInProgress)
        {
            if (this.currentState == EnumEpisodeSlotState.NotActivated)
                return;
        }

        onSelected(slotItemListIndex);        
    }

    public bool IsNowSelected()
    {
        if(currentState == EnumEpisodeSlotState.IconSelectConfirm || currentState == EnumEpisodeSlotState.ItemSelectable)
        {
            return true;
        }

        return false;
    }

    public void ClickCurrentState()
    {
        // NotActivated slots ignore clicks. Other slots play the click sound and pass the click to
        // the current state's handler.
        if(this.currentState == EnumEpisodeSlotState.NotActivated)
        {
            return;
        }
        
        AudioController.Play("UIClick");

        UIOpen();
        fsm.OnClickCurrentState();
    }

    /// <summary>
    /// idx comes from the select window: an item index while browsing, -1 on cancel, and 999 on
    /// confirm, which also plays this slot's close animation.
    /// </summary>
    public void OnSelectObject(int idx)
    {
        if (onSelectWindowSelectionEvent != null)
        {
            onSelectWindowSelectionEvent.Invoke(idx);
        }

        if( idx == 999)
        {
            PlayCloseAnimation(null);
        }
    }

    
}
