/*
 * A base for UFO mixes that stores the block and slot set by SetFeeds for subclasses to use.
 */
using DG.Tweening;
using UnityEngine;

public class BlockUFOMix : BlockMix
{
    protected Block _feedBlock;
    protected TileSlot _feedSlot;

    public void SetFeeds(Block feedBlock, TileSlot feedSlot)
    {
        this._feedBlock = feedBlock;
        this._feedSlot = feedSlot;
    }
}
