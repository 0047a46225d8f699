namespace StateMachine
{
    /// <summary>
    /// How a state is left: MoveToNext for an ordinary transition, MoveToPrev to go back to the
    /// state it came from.
    /// </summary>
    public enum Enum_TransitionState
    {
        MoveToNext,
        MoveToPrev,
    }
}
