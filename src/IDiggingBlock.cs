/// <summary>
/// A block that blasts a second time once the board has settled (DropController).
/// </summary>
public interface IDiggingBlock
{
    void BoomDigging();
}
