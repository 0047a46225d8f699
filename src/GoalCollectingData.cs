/// <summary>
/// Goal HUD update: the goal code and how much its count changes.
/// </summary>
public struct GoalCollectingData
{
    public string code;
    public int decreaseCount;
}
