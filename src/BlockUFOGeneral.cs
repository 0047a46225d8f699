/*
 * A UFO mix that hits every block of its matching colour at once. It scans the board for matching
 * blocks that share its matching code and damages each one's slot. It removes itself from its tile
 * once the last target is hit, or straight away if there are none. When it sits on a splash tile,
 * it also spreads splash to every target slot.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BlockUFOGeneral : BlockUFOMix
{
    private string _colorCode;
    private List<BlockRocket> _rockets = new List<BlockRocket>();
    private List<GameObject> _lineEffects = new List<GameObject>();
    private Effector _ufoEffect;
    private BlockFactory _blockFactory;

    public override void Run()
    {
        Attack();
    }

    protected override void Attack()
    {
        _blockFactory = Singleton<BlockFactory>.Instance;

        ChangeState(BLOCK_STATE.ON_ATTACK);

        // Splash is read from the UFO's own slot before any target is hit.
        bool isSplash = Singleton<MapDataManager>.Instance.IsSplashTile(_connectedSlot);
        List<TileSlot> targetSlots = GetTargets();

        int count = 0;
        for(int i=0; i<targetSlots.Count; i++)
        {
            TileSlot slot = targetSlots[i];
            slot.OnDamageBy(this);
            count++;
            // The piece is destroyed once, right after the last target is damaged. With no targets
            // it is destroyed after the loop.
            if(count == targetSlots.Count)
            {
                DestroyFromTile();
            }

            if(isSplash)
            {
                slot.AddSplashTile();
            }
        }
        if(targetSlots.Count == 0)
        {
            DestroyFromTile();
        }
    }

    private List<TileSlot> GetTargets()
    {
        List<TileSlot> list = new List<TileSlot>();
        MapDataManager manager = Singleton<MapDataManager>.Instance;
        int start_col = GameDefine.CURRENT_MIN_COL;
        int end_col = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;
        // Scans from the highest row down to the lowest, and within each row from CURRENT_MIN_COL
        // up to CURRENT_MIN_COL + CURRENT_MAX_COL inclusive; with a minimum of 0 and a maximum of
        // 8, that is columns 0 to 8.
        for(int i=GameDefine.CURRENT_MAX_ROW; i>=GameDefine.CURRENT_MIN_ROW; i--)
        {
            for(int j=start_col; j<= end_col; j++)
            {
                TileSlot tileSlot = manager.getTileSlot(j, i);
                Block block = tileSlot.getBlock();
                // Only matching blocks count, and their matching code must equal this UFO's
                // exactly.
                if(block != null && block.IsMatchingBlock && string.Compare(block.Matching_Code, _matching_code) == 0)
                {
                    list.Add(tileSlot);
                }
            }
        }

        return list;
    }
}
