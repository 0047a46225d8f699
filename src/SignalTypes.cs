/// <summary>
/// Signal names for SignalManager.
/// </summary>
public static class SignalTypes
{
    public const string UPDATE_GOAL_BLOCK_DISPLAY = "update_goal_block_display";
}
