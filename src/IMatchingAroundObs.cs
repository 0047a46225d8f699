/// <summary>
/// An obstacle that is hit when a match happens next to it.
/// </summary>
public interface IMatchingAroundObs
{
    void OnMatchingAround();
}
