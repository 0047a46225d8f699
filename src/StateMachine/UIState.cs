/*
 * Base for UI states: subclasses pass a fixed integer id up and override whichever of the empty
 * enter, action and exit hooks they need.
 */
using System;

namespace StateMachine
{
    public abstract class UIState
    {
        public int StateID { get; private set; }

        // 이 상태로 오기 전의 상태 (UIFSM이 전이할 때 채움)
        public UIState prevState;

        protected Action onCloseByButton;

        public UIState(int stateID)
        {
            StateID = stateID;
        }

        public virtual void OnEnter() { }

        public virtual void OnAction() { }

        public virtual void OnExit(Enum_TransitionState exitState) { }
    }
}
