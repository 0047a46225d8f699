/*
 * Merged block that, when run, launches three boomerangs and then a TNT from its connected slot,
 * and plays a shoot sound. The TNT takes the matching code of whichever source block is the TNT,
 * so SetMixTargetBlocks must be called first.
 */
using UnityEngine;

public class BlockTNTBoomerang : BlockMix
{
    public override void Run()
    {
        Attack();
        AudioController.Play("pm_sfx_in_tnt_boomerang_shoot");
    }

    private BlockBoomerang CreateBoomerang()
    {
        var boomerang = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BOOMERANG);
        boomerang.transform.SetParent(transform);
        boomerang.transform.localPosition = new Vector2(0, 0);

        boomerang.col = col;
        boomerang.row = row;

        return boomerang as BlockBoomerang;
    }

    private BlockTNT CreateTNT()
    {
        var tnt = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.TNT);
        tnt.transform.SetParent(transform);
        tnt.transform.localPosition = new Vector2(0, 0);

        tnt.col = col;
        tnt.row = row;

        return tnt as BlockTNT;
    }

    protected override void Attack()
    {
        RunBoomerang();
        RunTNT();
    }

    private void RunBoomerang()
    {
        for (var i = 0; i < 3; i++)
        {
            var boomerang = CreateBoomerang();
            boomerang.SetMatchingCode(_matching_code);
            boomerang.Run(_connectedSlot.col, _connectedSlot.row);
        }
    }

    private void RunTNT()
    {
        var tileSlot = _connectedSlot;
        var matchingCode = GetTNTMatchingCode();

        var tnt = CreateTNT();
        // The TNT is connected to this block's slot and parented there at zero offset before it
        // runs.
        tileSlot.connectBlock(tnt);
        tnt.transform.SetParent(tileSlot.transform);
        tnt.transform.localPosition = new Vector2(0, 0);
        tnt.SetMatchingCode(matchingCode);

        tnt.Run(_connectedSlot.col, _connectedSlot.row);
    }

    /// <summary>
    /// Uses the selected block's code when that block is a TNT. Otherwise it takes the sub block's
    /// code without checking the sub block's type.
    /// </summary>
    private string GetTNTMatchingCode()
    {
        if (_selectedBlock is BlockTNT)
        {
            return _selectedBlock.Matching_Code;
        }

        return _subBlock.Matching_Code;
    }
}
