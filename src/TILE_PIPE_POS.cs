/// <summary>
/// Place of a pipe tile in its vertical run.
/// </summary>
public enum TILE_PIPE_POS
{
    ONLY = 0,
    MID,
    TOP,
    BOT,
}
