/*
 * Window listing the items of one decoration slot. OpenSlotItemSelectWindow stores the caller's
 * callback, shows the window, fills the icons and registers back-button closing. A pick, confirm
 * or cancel reports through that callback with an item index, 999 or -1. nCurrentSlotIdx records
 * which slot the window serves, so IsOpen can tell slots apart.
 */
using DG.Tweening;
using NorlaNex.Pooling;
using StateMachine;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISlotItemSelectWindow : UIObjectWithEffectBase
{
    [SerializeField]
    Image[] imageSelectable;

    [SerializeField]
    GameObject goUIObjects;

    [SerializeField]
    Transform selectMarker;

    [SerializeField]
    Transform[] imageSelectableBG;

    [SerializeField]
    Transform openEffectPos;

    [SerializeField]
    Transform closeEffectPos;

    Action<int> currentSelectAction;
    int nCurrentSlotIdx;

    public override void Awake()
    {
        base.Awake();
    }

    public bool IsOpen(int nSlotNo)
    {
        // Side effect: when the window is open for another slot, it is cancelled first, so a query
        // for a different slot closes it and returns false.
        if(this.goUIObjects.activeSelf == true && nSlotNo != nCurrentSlotIdx )
        {
            OnCancelButton();
        }

        return nSlotNo == nCurrentSlotIdx && this.goUIObjects.activeSelf == true;
    }

    private void Init(DecorationItemSlot slotInfo)
    {
        // The open and close effects are spawned once from the pool and reused on later opens.
        if(openEffect == null)
        {
            openEffect = ParticlePoolManager.Instance.Particle_SlotOpen.Spawn<UIEffectPlayer>(Vector3.zero, openEffectPos);
            openEffect.PoolSetting(true);
        }

        if(closeEffect == null)
        {
            closeEffect = ParticlePoolManager.Instance.Particle_SlotClose.Spawn<UIEffectPlayer>(Vector3.zero, closeEffectPos);
            closeEffect.PoolSetting(true);
        }

        nCurrentSlotIdx = slotInfo.SlotIndex;

        // imageSelectable needs at least as many entries as the slot has items.
        for (int i=0; i < slotInfo.itemList.Count; i++)
        {
            var slotItem = slotInfo.itemList[i];
            imageSelectable[i].sprite = slotInfo.episodeAtlas.GetSprite(GlobalFunctions.GetSlotImageIconName(slotItem.itemID));
        }

        // An unbought slot previews item 0 at once, which needs currentSelectAction already set.
        if (slotInfo.GetCurrentSelectedItemIdx < 0)
        {
            OnSelectObject(0);
        }
    }

    public void OnSelectObject(int idx)
    {
        if (currentSelectAction == null)
        {
            Debug.LogError("현재 선택 슬롯 액션이 null일 수 없음. 체크. " + idx);
            return;
        }

        GameObjectUtil.SetParentWithZeroPos(selectMarker, imageSelectableBG[idx]);
        currentSelectAction(idx);
    }

    public void OpenSlotItemSelectWindow(DecorationItemSlot slotInfo, Action<int> onSelectItem)
    {
        // The marker goes to the bought item, or to item 0 when nothing has been bought.
        int idx = slotInfo.GetCurrentSelectedItemIdx < 0 ? 0 : slotInfo.GetCurrentSelectedItemIdx;
        GameObjectUtil.SetParentWithZeroPos(selectMarker, imageSelectableBG[idx]);

        // Set before Init, because Init may call OnSelectObject, which logs an error and returns
        // when no callback is set.
        currentSelectAction = onSelectItem;

        goUIObjects.SetActive(true);
        Init(slotInfo);
        RegisterCloseButtonEvent(OnCancelButton);

        UIOpen();
    }

    public void OnConfirmButton()
    {
        TutorialManager.Instance.MoveNextStep(Enum_TutorialCode.FirstSlot);

        Debug.Log("OnConfirmButton");
        // 999 tells the slot the choice is confirmed. The callback is cleared before Close.
        currentSelectAction(999);
        currentSelectAction = null;
        Close();
    }

    public void OnCancelButton()
    {
        // Cancel is blocked while a tutorial runs, including when it is triggered from IsOpen or
        // the back button.
        if (TutorialManager.Instance.IsTutorialInProgress)
            return;

        Debug.Log("OnCancelButton");
        currentSelectAction(-1);
        Close();
    }

    public void Close()
    {
        UIClose();
        currentSelectAction = null;
        goUIObjects.SetActive(false);

        RemoveCloseButtonEvent();
    }

    /// <summary>
    /// Empty override, so no close animation plays for this window.
    /// </summary>
    public override void PlayCloseAnimation(Action endAnimation)
    {
    }
}
