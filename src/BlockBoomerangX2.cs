/*
 * Combined special block that launches three boomerangs from its own slot, staggered 0.05 s apart,
 * each carrying this block's matching code. After the third launch it removes itself from the
 * tile.
 */
using System;
using UniRx;
using UnityEngine;

public class BlockBoomerangX2 :  BlockMix
{
    public override void Run()
    {
        Attack();
    }

    /// <summary>
    /// Each boomerang is a factory block parented here at the local origin, with this block's grid
    /// coordinates copied onto it.
    /// </summary>
    BlockBoomerang CreateBoomerang()
    {
        var boomerang = Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BOOMERANG);
                    boomerang.transform.SetParent(transform);
                   boomerang.transform.localPosition = new Vector2(0, 0);
                    boomerang.col = col;
                    boomerang.row = row;

        return boomerang.GetComponent<BlockBoomerang>();
    }
    
    protected override void Attack()
    {
        float delay = 0f;
        float add_delay = 0.05f;
        
        int createCount = 0;
        // Timers fire at 0, 0.05 and 0.10 s. createCount counts fired callbacks, so
        // DestroyFromTile runs once, on the third. _connectedSlot is read when each timer fires,
        // not when it is scheduled.
        for (int i = 0; i < 3; i++)
        {
            Observable.Timer(System.TimeSpan.FromSeconds(delay)).Subscribe((_) =>
            {
                createCount++;
                var boomerang = CreateBoomerang();
                boomerang.SetMatchingCode(_matching_code);
                boomerang.Run(_connectedSlot.col, _connectedSlot.row);
                if (createCount == 3)
                {
                    DestroyFromTile();
                }
            });
            delay += add_delay;
        }
    }
}
