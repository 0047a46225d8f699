/// <summary>
/// A controller that runs one step of the turn (GameManager.executeLogic).
/// </summary>
public interface IFlowController
{
    LOGIC_SEQUENCE logicSequence { get; }
    void execute(ObserverData data);
}
