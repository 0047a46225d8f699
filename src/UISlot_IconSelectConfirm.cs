/*
 * Slot state that shows the draggable icon and waits for a drop. A successful drop is accepted
 * only when the user has enough coins for the slot's price. Otherwise a not-enough-coin effect
 * plays and the state stays.
 */
using NorlaNex;
using NorlaNex.Pooling;

using UnityEngine;

public class UISlot_IconSelectConfirm : UISlotBase
{
    UIDragDrop uiDragDrop = null;
    UIEffectPlayer effectPlayer = null;

    public UISlot_IconSelectConfirm(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState) : base(slotItem, slotState)
    {
        // The drag handler is looked up once when the state is built, and its drop callback is
        // wired to this state.
        uiDragDrop = uiSlotItem.goIconSelectable.GetComponentInChildren<UIDragDrop>();
        if (uiDragDrop == null)
        {
            Debug.LogError("uiDragDrop == null");
        }
        uiDragDrop.onDropSuccess = OnDropSuccess;
        uiDragDrop.SetPosition();
    }

    public override void OnEnter()
    {
        uiSlotItem.goIconActivated.SetActive(false);
        uiSlotItem.goIconSelectable.SetActive(true);
        uiSlotItem.slotButton.enabled = true;
        uiSlotItem.IsOpenSelectWindow();
        // While this state is active, the back button is routed to onCloseByButton.
        Singleton<BackButtonHandler>.Instance.RegisterEvent(onCloseByButton);
    }

    public void OnDropSuccess()
    {
        // 조건부 교통정리
        if (false == DataManager.UserInfo.IsEnoughToSpendCoin(uiSlotItem.MySlotInfo.price))
        {
            // The effect spawns at the slot's transform, and the slot stays in this state so the
            // user can try again.
            UIEffectPlayer notEnoughCoinEffect = ParticlePoolManager.Instance.Particle_NotEnoughCoin.Spawn(Vector3.zero, uiSlotItem.transform);
            notEnoughCoinEffect.PlayEffect(true);
            return;
        }

        uiSlotItem.ChangeState(EnumEpisodeSlotState.ItemSelectable);
        // The tutorial step advances only after the coin check passes.
        TutorialManager.Instance.MoveNextStep(Enum_TutorialCode.FirstSlot);
    }

    public override void OnExit(StateMachine.Enum_TransitionState exitState)
    {
        base.OnExit(exitState);

        uiSlotItem.goIconSelectable.SetActive(false);
    }
}
