/*
 * Merged block that, when run, fires three boomerangs and one rocket from its connected slot, then
 * destroys itself from the tile. SetDirection must be called before Run, because the rocket reads
 * the stored direction at launch.
 */
using UnityEngine;

public class BlockRocketBoomerang : BlockMix
{
    private BLOCK_ROCKET_DIRECTION _rocketDirection;

    public override void Run()
    {
        Attack();
        DestroyFromTile();
    }

    public void SetDirection(BLOCK_ROCKET_DIRECTION dir)
    {
        _rocketDirection = dir;
    }

    protected override void Attack()
    {
        RunBoomerang();
        RunRocket();
    }

    private void RunBoomerang()
    {
        // Three boomerangs start from the same slot. Each one is created, given this block's
        // matching code and launched in turn.
        for (var i = 0; i < 3; i++)
        {
            var boomerang = CreateBoomerang();
            boomerang.SetMatchingCode(_matching_code);
            boomerang.Run(_connectedSlot.col, _connectedSlot.row);
        }
    }

    private void RunRocket()
    {
        var rocket = CreateRocket();
        rocket.SetDirection(_rocketDirection);
        rocket.SetMatchingCode(Matching_Code);

        rocket.Run(_connectedSlot.col, _connectedSlot.row);
    }

    /// <summary>
    /// Both projectile helpers parent the new block to this block at the local origin and copy its
    /// grid position before it is launched.
    /// </summary>
    private BlockBoomerang CreateBoomerang()
    {
        var boomerang = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BOOMERANG);
        boomerang.transform.SetParent(transform);
        boomerang.transform.localPosition = new Vector2(0, 0);

        boomerang.col = col;
        boomerang.row = row;

        return boomerang.GetComponent<BlockBoomerang>();
    }

    private BlockRocket CreateRocket()
    {
        var rocket = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.ROCKET);
        rocket.transform.SetParent(transform);
        rocket.transform.localPosition = new Vector2(0, 0);

        rocket.col = col;
        rocket.row = row;

        return rocket.GetComponent<BlockRocket>();
    }
}
