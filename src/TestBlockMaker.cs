/*
 * Places a block with any code at a given column and row, replacing the slot's block, and can lay
 * a hide-cover tile onto a slot.
 */
using UnityEngine;

public class TestBlockMaker : MonoBehaviour
{

    public void CreateBlock(int col, int row, string code)
    {
        TileSlot tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        Block block = Singleton<BlockFactory>.Instance.GetBlock(code);
        tileSlot.DestroyBlock();
        tileSlot.connectBlock(block);

        block.transform.SetParent(tileSlot.transform);
        block.transform.localPosition = new Vector2(0, 0);

        // Rockets get matching code b1, the row direction and an icon. Any other code except UFO
        // must carry a SpecialBlock component for its matching code to be set.
        if (code == GameDefine.ROCKET)
        {
            var rocketBlock = block.GetComponent<BlockRocket>();
            rocketBlock.SetMatchingCode("b1");
            rocketBlock.SetDirection(BLOCK_ROCKET_DIRECTION.ROW);
            rocketBlock.SetIcon();
        }
        else if (code != GameDefine.UFO)
        {
            block.GetComponent<SpecialBlock>().SetMatchingCode("b1");
        }
    }

    public void CreateTileCover(int col, int row)
    {
        TileSlot tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        Tile tile = Singleton<TileFactory>.Instance.GetTileByName(GameDefine.TILE_HIDE_COVER_CODE);

        // The tile is parented and positioned first, then ConnectTile links it to the slot.
        tile.transform.SetParent(tileSlot.transform);
        tile.transform.localPosition = new Vector2(0, 0);

        tileSlot.ConnectTile(tile);
    }
}
