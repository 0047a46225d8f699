/// <summary>
/// 하드성 아이템을 관리하는 클래스입니다.
/// </summary>

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using NorlaNex.Popup;


/// <summary>
/// A hard item goes through selection in SelectItem, one or more use attempts in UseItem, with
/// OnUseFail leaving the selection active, and completion through OnUseSuccess or Cancel, both
/// ending in OnUseComplete.
/// </summary>
public class HardItemManager : Singleton<HardItemManager>
{
    [SerializeField] HintController hintController;
    [SerializeField] InputController inputController;
    [SerializeField] UIIngameItemDescription ItemDesc;
    [SerializeField] Image ItemSpec;
    [SerializeField] GameObject blocker;
    [SerializeField] GameObject[] changeLayerTargets;
    UIHardItem _selectedItem;
    HardItemController _itemController;
    bool _IsUsing;
    protected List<TileSlot> _layerChangedTiles = new List<TileSlot>();


    public void SelectItem(UIHardItem item)
    {
        // Selection is ignored until the current turn has completed.
        if (TurnCompleteController.IS_TURN_COMPLETE == false)
        {
            return;
        }

        if (_selectedItem != null)
        {
            // With an item already selected, tapping the same item cancels only while
            // _itemController compares equal to null; any other tap is ignored.
            if (_selectedItem == item && _itemController == null)
            {
                Cancel();
            }

            return;
        }

        // Selecting switches input to ITEM mode and stops the hint timer before the board is
        // dimmed and the blocker shown.
        inputController.ChangeState(INPUT_STATE.ITEM);
        hintController.StopTimer();
        _selectedItem = item;
        SetUseEnableBlocks();
        SetItemDesc();
        ShowBlocker();
        PlaySelectedEffect();
    }

    void PlaySelectedEffect()
    {
        _selectedItem.selectedEffect.SetActive(true);
    }

    void HideSelectedEffect()
    {
        _selectedItem.selectedEffect.SetActive(false);
    }

    void ShowBlocker()
    {
        blocker.gameObject.SetActive(true);

        // Blocker scale is half the screen size in pixels, truncated by integer division; a
        // 1080x1920 screen gives 540x960, and a width of 1081 also gives 540.
        var scaleRatioWidth = 2;
        var scaleRatioHeight = 2;
        int canvasWidth = Screen.width / scaleRatioWidth;
        int canvasHeight = Screen.height / scaleRatioHeight;

        blocker.transform.localScale = new Vector3(canvasWidth, canvasHeight, 1);
    }

    void HideBlocker()
    {
        blocker.gameObject.SetActive(false);
    }

    protected virtual void SetUseEnableBlocks()
    {
        List<TileSlot> slots = Singleton<MapDataManager>.Instance.GetAllSlots();
        foreach (TileSlot slot in slots)
        {
            if (CheckUseEnable(slot))
            {
                continue;
            }

            // Slots the item cannot hit have all their objects moved to the Tile layer with the
            // extra argument 2, and they are remembered so SetUseEnableBlocksReturn can restore
            // them.
            slot.ChangeAllObjectLayer("Tile", 2);
            _layerChangedTiles.Add(slot);
        }
    }

    protected virtual void SetUseEnableBlocksReturn()
    {
        foreach (TileSlot slot in _layerChangedTiles)
        {
            slot.ChangeAllObjectPrevLayer();
        }

        // Clearing makes a repeated restore find nothing to do.
        _layerChangedTiles.Clear();
    }

    protected bool CheckUseEnable(TileSlot slot)
    {
        // Null or empty slots are never targets; otherwise the item's iid must appear in the
        // block's AttackEnableHardItemList, e.g. iid 3 with list {1, 3} gives index 1 and true.
        if (GameObjectUtil.ISNotNull(slot) == true && slot.IsEmpty() == false)
        {
            int iid = _selectedItem.iid;
            int[] target = slot.getBlock().GetSpecData().AttackEnableHardItemList;
            return Array.IndexOf(target, iid) > -1;
        }

        return false;
    }

    void Cancel()
    {
        SetUseEnableBlocksReturn();
        HideSelectedEffect();
        inputController.ChangeState(INPUT_STATE.DEFAULT);
        // Only cancelling restarts the hint timer stopped in SelectItem.
        hintController.StartTimer();
        OnUseComplete();
    }

    public void Buy(int iid)
    {
        // The shop opens only while no item is selected.
        if (_selectedItem != null)
        {
            return;
        }

        //상점 팝업을 띄우자 유니티야..
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpItemStore)
                    .GetComponent<PopUpIngameItemShop>()
                    .SetData(iid);
    }

    protected void SetItemDesc()
    {
    }


    public void UseItem(TileSlot slot)
    {
        // _IsUsing blocks further taps while a use is in progress; the slot must also pass the
        // same target test used for dimming.
        if (_selectedItem != null && _IsUsing == false && CheckUseEnable(slot))
        {
            _IsUsing = true;

            // The controller is created once per selection and listened to for both outcomes; a
            // failed use keeps it for the next attempt.
            if (_itemController == null)
            {
                var iid = _selectedItem.iid;
                _itemController = Singleton<HardItemFactory>.Instance.GetItem(iid);
                _itemController.AddEventListener(HardItemController.ITEM_USE_FAIL, OnUseFail);
                _itemController.AddEventListener(HardItemController.ITEM_USE_SUCCESS, OnUseSuccess);
            }

            // Effect and blocker are hidden before Use, so they stay hidden after a failure as
            // well.
            HideSelectedEffect();
            HideBlocker();
            _itemController.Use(slot);
        }
    }

    public void OnUseFail(string type, object param)
    {
        _IsUsing = false;
    }

    public void OnUseSuccess(string type, object param)
    {
        _IsUsing = false;

        // The stored count drops by exactly one, e.g. 4 becomes 3.
        _selectedItem.itemInfo.UpdateCount(_selectedItem.itemInfo.item_cnt - 1);

        OnUseComplete();
    }

    public void OnUseComplete()
    {
        // Must run before _selectedItem is set to null, since HideSelectedEffect reads it.
        HideSelectedEffect();
        _IsUsing = false;
        _selectedItem = null;

        if (_itemController != null)
        {
            // Listeners are removed before the controller's GameObject is destroyed.
            _itemController.RemoveEventListener(HardItemController.ITEM_USE_FAIL, OnUseFail);
            _itemController.RemoveEventListener(HardItemController.ITEM_USE_SUCCESS, OnUseSuccess);
            Destroy(_itemController.gameObject);
        }

        SetUseEnableBlocksReturn();
        HideBlocker();
        inputController.ChangeState(INPUT_STATE.DEFAULT);
    }
}
