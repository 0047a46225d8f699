/*
 * Double-TNT merge that explodes in two stages. The first Run locks the slot, damages two rings of
 * surrounding tiles, shakes the board, then makes the block droppable and registers it with the
 * drop controller as a digging TNT with a looping effect. A later BoomDigging call repeats the
 * attack with the digging flag set. That pass removes the block from its tile instead of
 * registering it again, and returns the digging effect to the factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockTNTX2 : BlockMix, IDiggingBlock
{
    private bool _isDropEnable;
    private bool _isDiggingBoom;
    private GameObject _diggingEffect;

    /// <summary>
    /// Instances are reused, so both flags are reset here and the block starts again at the first
    /// stage.
    /// </summary>
    public override void ShowFromPool()
    {
        base.ShowFromPool();

        _isDropEnable = false;
        _isDiggingBoom = false;
    }

    public override void Run()
    {
        Attack();
    }

    protected override void Attack()
    {
        _connectedSlot.LockByTime(GameDefine.TNT_LOCK_TIME);
        AttackTargets();
        PlayActionEffect();
        ShakeBoard();
    }

    private void PlayActionEffect()
    {
        var effecTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_TxTAction");
        var effector = effecTransform.GetComponent<Effector>();

        var effectCommand = "Block_TxTAction" + Matching_Code;
        var tSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);

        GameObjectUtil.SetParentWithZeroPos(effecTransform, _connectedSlot.transform);
        effector.Play(effectCommand);
        effector.AddOnCompleteListener(() =>
        {
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effecTransform.gameObject);
        });
        // On the first explosion the block switches into the digging state and stays alive. The
        // second explosion, started from BoomDigging, falls through to Die.
        if (!_isDiggingBoom)
        {
            ChangeDiggingState();
            return;
        }
        Die();
    }

    private void ChangeDiggingState()
    {
        _isDropEnable = true;
        Singleton<DropController>.Instance.AddDiggingTNT(this);
        PlayDiggingEffect();
    }

    private void PlayDiggingEffect()
    {
        var effecTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_TActionB");
        var effector = effecTransform.GetComponent<Effector>();

        var effectCommand = "Block_TActionB2_" + Matching_Code;

        GameObjectUtil.SetParentWithZeroPos(effecTransform, transform);
        _diggingEffect = effecTransform.gameObject;

        effector.Play(effectCommand);
    }

    private void Die()
    {
        DestroyFromTile();
    }

    /// <summary>
    /// This stays false until the first explosion, so the block cannot drop before it is in the
    /// digging state.
    /// </summary>
    public override bool IsDropEnableBlock => _isDropEnable;

    private void ShakeBoard()
    {
        Singleton<BlockBoard>.Instance.boardShaker.Shake(ShakeType.TNT_X_TNT);
    }

    private void AttackTargets()
    {
        // Splash spreads only when the center tile is already a splash tile. Each affected tile is
        // marked before it is damaged.
        if (_connectedSlot.IsSplashTile)
        {
            _connectedSlot.AddSplashTile();
        }

        var mapMgr = Singleton<MapDataManager>.Instance;
        // This list gathers the neighbours of all 8 neighbours without duplicates. It also
        // contains the inner-ring tiles, so the second loop damages them again. Only the center is
        // excluded.
        var around16Slots = new List<TileSlot>();

        var around8Slots = mapMgr.getAround8TileSlot(_connectedSlot);
        for (var i = 0; i < around8Slots.Count; ++i)
        {
            var curSlot = around8Slots[i];
            var curAround8Slots = mapMgr.getAround8TileSlot(curSlot);
            curSlot.LockByTime(GameDefine.TNT_LOCK_TIME);

            if (_connectedSlot.IsSplashTile)
            {
                curSlot.AddSplashTile();
            }

            curSlot.OnDamageBy(this);

            for (var j = 0; j < curAround8Slots.Count; ++j)
            {
                curSlot = curAround8Slots[j];
                CollectionUtil.AddUnique(around16Slots, curSlot);
            }
        }

        for (var i = 0; i < around16Slots.Count; ++i)
        {
            var curSlot = around16Slots[i];
            if (curSlot == _connectedSlot) continue;

            curSlot.LockByTime(GameDefine.TNT_LOCK_TIME);

            if (_connectedSlot.IsSplashTile)
            {
                curSlot.AddSplashTile();
            }

            curSlot.OnDamageBy(this);
        }
    }

    public void BoomDigging()
    {
        _isDiggingBoom = true;
        // Attack runs again with _isDiggingBoom set, so PlayActionEffect calls Die instead of
        // entering the digging state again.
        Attack();

        if (GameObjectUtil.ISNotNull(_diggingEffect))
            Singleton<EffectFactory>.Instance.ReturnEffect(_diggingEffect.gameObject);
    }
}
