/*
 * Debug helper whose public methods put special blocks, covers or red bricks onto fixed slots of
 * the live board, and can set the remaining move count to 3. Each method looks up a tile slot
 * through MapDataManager and takes a block from BlockFactory by code. Most methods then swap the
 * block in: DestroyBlock, connectBlock, reparent under the slot and zero the local position. The
 * rope, acrylic and pudding methods instead layer the block on the slot with AddBlockCover. The
 * component hides its own GameObject in Start, so the panel stays hidden until something
 * reactivates it.
 */
using UnityEngine;
using UnityEngine.Events;
using NorlaNex;
using DG.Tweening;

/// <summary>
/// Ingame cheat.
/// 잠시 쓰는 블록만들기
/// </summary>
public class IngameCheat : MonoBehaviour {
    void Start () {
        this.gameObject.SetActive(false);
    }
    public void CreateBoomerang()
    {
        // Places two boomerangs in row 5, at columns 5 and 6 (i + 5 for i = 0 and 1).
        for (int i = 0; i < 2; i++)
        {
            var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(i + 5, 5);
            Block block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BOOMERANG);
            // The slot's current block is destroyed before the new one is connected, so the new
            // block replaces it rather than joining it.
            tileSlot.DestroyBlock();
            tileSlot.connectBlock(block);

            // Reparenting under the slot and zeroing the local position puts the block on the
            // slot's position.
            block.transform.SetParent(tileSlot.transform);
            block.transform.localPosition = new Vector2(0, 0);


            block.GetComponent<BlockBoomerang>().SetMatchingCode("b1");
        }
    }

    public void CreateUFO()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);
        Block block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.UFO);
        tileSlot.DestroyBlock();
        tileSlot.connectBlock(block);

        block.transform.SetParent(tileSlot.transform);
        block.transform.localPosition = new Vector2(0, 0);
    }

    public void CreateTNT()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);
        Block block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.TNT);
        tileSlot.DestroyBlock();
        tileSlot.connectBlock(block);

        block.transform.SetParent(tileSlot.transform);
        block.transform.localPosition = new Vector2(0, 0);

        block.GetComponent<BlockTNT>().SetMatchingCode("b1");
    }

    public void CreateRocket()
    {
        // Places four rockets in row 5, at columns 0 to 3. Each rocket gets matching code b1 and
        // the row direction, and SetIcon is called only after the direction is set.
        for (int i = 0; i < 4; i++)
        {
            var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(i, 5);
            Block block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.ROCKET);
            tileSlot.DestroyBlock();
            tileSlot.connectBlock(block);

            block.transform.SetParent(tileSlot.transform);
            block.transform.localPosition = new Vector2(0, 0);

            var rocketBlock = block.GetComponent<BlockRocket>();
            rocketBlock.SetMatchingCode("b1");
            rocketBlock.SetDirection(BLOCK_ROCKET_DIRECTION.ROW);
            rocketBlock.SetIcon();
        }
    }

    public void CreateRope()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);
        var ropeBlock = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BLOCK_ROPE_DEFAULT_CODE);
        // The rope is added as a cover over the slot's block, and that block is not destroyed
        // here. CreateAcrylic and CreatePudding work the same way.
        tileSlot.AddBlockCover(ropeBlock);
    }

    public void CreateAcrylic()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);
        var blockAcrylic = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BLOCK_ACRYLIC_DEFAULT_CODE);
        tileSlot.AddBlockCover(blockAcrylic);
    }

    public void CreatePudding()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);
        var block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BLOCK_PUDDING_DEFAULT_CODE);
        tileSlot.AddBlockCover(block);
    }

    public void CreateCushion()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(5, 5);

        var block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BLOCK_CUSHION);
        tileSlot.DestroyBlock();
        tileSlot.connectBlock(block);

        block.transform.SetParent(tileSlot.transform);
        block.transform.localPosition = new Vector2(0, 0);
    }

    public void CreateCement()
    {
        // Replaces columns 0 to 4 of row 5 with red brick blocks.
        for (int i = 0; i < 5; i++)
        {
            var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(i, 5);
            Block block = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BLOCK_BRICK_RED_DEFAULT_CODE);
            tileSlot.DestroyBlock();
            tileSlot.connectBlock(block);

            block.transform.SetParent(tileSlot.transform);
            block.transform.localPosition = new Vector2(0, 0);
        }
    }

    public void MoveCountTo3()
    {
        // LevelClearTextEffect.Play reads this same moveCount value to choose between the normal
        // and super clear banners.
        Singleton<IngameDataStorage>.Instance.moveCount.Value = 3;
    }
}
