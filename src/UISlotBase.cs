/*
 * Base for the slot FSM states. Each state holds its UIEpisodeSlotItem and a back-button action
 * that returns the item to the previous state, if there is one.
 */
using StateMachine;


public abstract class UISlotBase : UIState
{
    protected UIEpisodeSlotItem uiSlotItem;

    public UISlotBase(UIEpisodeSlotItem slotItem, EnumEpisodeSlotState slotState) : base((int)slotState)
    {
        uiSlotItem = slotItem;

        onCloseByButton = () => 
        {
            if (prevState != null)
            {
                this.uiSlotItem.ChangeState((EnumEpisodeSlotState)prevState.StateID);
            }
        };
    }

    /// <summary>
    /// Leaving with MoveToPrev returns the item to the previous state. Every exit unregisters the
    /// back-button action and forgets prevState.
    /// </summary>
    public override void OnExit(Enum_TransitionState exitState)
    {
        if (exitState == Enum_TransitionState.MoveToPrev && prevState != null)
        {
            this.uiSlotItem.ChangeState((EnumEpisodeSlotState)prevState.StateID);
        }

        if (onCloseByButton != null)
        {
            BackButtonHandler.Instance.RemoveEvent(onCloseByButton);
        }

        prevState = null;
    }
}
