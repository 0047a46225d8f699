/*
 * Base for merged special blocks: it holds the two source blocks and slots that callers set before
 * running, and lets subclasses remove themselves through their connected slot.
 */
using UnityEngine;

public class BlockMix : SpecialBlock
{
    protected Block _selectedBlock;
    protected Block _subBlock;

    protected TileSlot _selectedSlot;
    protected TileSlot _subSlot;

    public void SetMixTargetBlocks(Block selectedBlock, Block subBlock)
    {
        _selectedBlock = selectedBlock;
        _subBlock = subBlock;
    }

    public void SetMixTargetSlots(TileSlot selSlot, TileSlot subSlot)
    {
        _selectedSlot = selSlot;
        _subSlot = subSlot;
    }

    protected void DestroyFromTile()
    {
        if (_connectedSlot != null)
        {
            _connectedSlot.DestroyBlock();
        }
    }
}
