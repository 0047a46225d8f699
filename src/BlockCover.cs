/*
 * A base for covers that stores the block they lie over, for subclasses to reach that block and
 * its slot.
 */
using DG.Tweening;
using UnityEngine;

public class BlockCover : BlockObstacle
{
    protected Block _connectedBlock;

    public void ConnectedParentBlock(Block block)
    {
        _connectedBlock = block;
    }
}
