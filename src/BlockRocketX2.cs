/*
 * Merged block that fires two rockets from its own cell, one along the column and one along the
 * row, then destroys itself from the tile.
 */
using DG.Tweening;
using UnityEngine;

public class BlockRocketX2 : BlockMix
{
    public override void Run()
    {
        Attack();
        DestroyFromTile();
    }

    protected override void Attack()
    {
        // The position is read once, so both rockets start from the same cell.
        var curCol = col;
        var curRow = row;

        CreateRocketAndRun(BLOCK_ROCKET_DIRECTION.COL, curCol, curRow);
        CreateRocketAndRun(BLOCK_ROCKET_DIRECTION.ROW, curCol, curRow);
    }

    private void CreateRocketAndRun(BLOCK_ROCKET_DIRECTION dir, int pCol, int pRow)
    {
        var rocketBase = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.ROCKET);
        (rocketBase as BlockRocket).SetMatchingCode(Matching_Code);
        (rocketBase as BlockRocket).SetDirection(dir);

        var bRocket = rocketBase as BlockRocket;
        bRocket.SetIcon();
        bRocket.col = pCol;
        bRocket.row = pRow;

        // The rocket is parented to the board tile at that cell rather than to this block.
        var tSlot = Singleton<MapDataManager>.Instance.getTileSlot(pCol, pRow);
        GameObjectUtil.SetParentWithZeroPos(rocketBase.transform, tSlot.transform);

        bRocket.Run(pCol, pRow);

        Singleton<BlockFactory>.Instance.ReturnBlock(rocketBase);
    }

    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
    }
}
