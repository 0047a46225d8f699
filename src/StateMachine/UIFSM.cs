using System.Collections.Generic;
using UnityEngine;

namespace StateMachine
{
    /// <summary>
    /// Holds states by id; Transition leaves the current state and enters the new one, which
    /// remembers the state it came from.
    /// </summary>
    public class UIFSM
    {
        private readonly Dictionary<int, UIState> states = new Dictionary<int, UIState>();

        public UIState CurrentState { get; private set; }

        public void AddState(UIState state)
        {
            states[state.StateID] = state;
        }

        public void Transition(int stateID)
        {
            UIState next;
            if (states.TryGetValue(stateID, out next) == false)
            {
                Debug.LogError("UIFSM: no state " + stateID);
                return;
            }

            UIState prev = CurrentState;
            if (prev != null)
            {
                prev.OnExit(Enum_TransitionState.MoveToNext);
            }

            if (prev != next)
            {
                next.prevState = prev;
            }
            // The new state is current before OnEnter, so OnEnter may transition again.
            CurrentState = next;
            next.OnEnter();
        }

        public void OnClickCurrentState()
        {
            if (CurrentState != null)
            {
                CurrentState.OnAction();
            }
        }
    }
}
