/// <summary>
/// Marker: a cover that is hit by a match of the block it covers (Block.OnMatching).
/// </summary>
public interface IMatchingDirectObs
{
}
