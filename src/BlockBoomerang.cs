/*
 * Launches the boomerang special block at one chosen tile. Damage, matching or OnCreateAttack
 * starts Run, which calls FindTarget to choose a target by the active game mode, disconnects and
 * hides the block, and flies an action effect along a Bezier curve; Attack runs when the flight
 * ends, damages the target and returns the block to the pool. FindTarget stores the target in
 * _targetSlot and _targetBlock, and CreateActionEffect and Attack read them, so they must run in
 * that order. PlayPlaceReadyEffect must come before PlaceOnBoard, because both PlayPlaceEffect and
 * CheckIsThereFlamingo use the _placeEffect it creates. Most target searches skip blocks flagged
 * WasBooTargeted and tiles flagged IsBoomerangTarget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class BlockBoomerang : SpecialBlock
{
    /// <summary>
    /// Set by FindTarget; CreateActionEffect reads its position and Attack damages it, so both
    /// depend on FindTarget having run first.
    /// </summary>
    private TileSlot _targetSlot;
    /// <summary>
    /// The block standing on the target tile when it was chosen; Attack clears its WasBooTargeted
    /// flag so later searches may pick it again.
    /// </summary>
    private Block _targetBlock;
    /// <summary>
    /// Pooled effect taken in PlayPlaceReadyEffect and reused by PlayPlaceEffect; it goes back to
    /// EffectFactory either in its completion listener or in CheckIsThereFlamingo.
    /// </summary>
    private Effector _placeEffect;

    public override void ShowFromPool()
    {
        base.ShowFromPool();
        // Restores unit scale each time the block is taken from the pool.
        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public override void SetMatchingCode(string code)
    {
        base.SetMatchingCode(code);
        // The sprite name is "B_" followed by the matching code, so code "3" looks up "B_3" in the
        // spec's block atlas.
        var spriteName = new StringBuilder();
        spriteName.Append("B_");
        spriteName.Append(code);
        _icon.sprite = specData.blockAtlas.GetSprite(spriteName.ToString());
    }


    public override void OnDamageByItem(HardItemController controller)
    {
        // Item damage takes the same path as block damage, with no source block.
        OnDamageBy(null);
    }

    public override void OnDamageBy(Block block)
    {
        // The boomerang does not fire when a block cover handles the damage, and damage does not
        // fire it in SUPER state, although Run itself accepts SUPER.
        if (CheckBlockCoverOnDamage(block)) return;
        if (currentState == BLOCK_STATE.SUPER) return;

        // The base damage handling runs before the launch.
        base.OnDamageBy(block);
        Run();
    }

    public override void OnMatching(bool useEffect)
    {
        // Matching fires the boomerang unless a block cover handles the match.
        if (CheckBlockCoverOnMatching()) return;

        Run();
    }

    public bool RunEnableState()
    {
        // Only SUPER or IDLE allow a launch; in any other state both Run overloads do nothing.
        return currentState == BLOCK_STATE.SUPER || currentState == BLOCK_STATE.IDLE;
    }

    public override void Run()
    {
        // Run also does nothing while a block cover is attached.
        if (!RunEnableState() ||
            !GameObjectUtil.ISNull(_blockCover)) return;

        // The target must be chosen before CreateActionEffect, which reads its world position for
        // the flight.
        _targetSlot = null;
        FindTarget();

        CreateActionEffect(col, row);
        // The block leaves its slot and is hidden, but it stays out of the pool until Attack
        // returns it.
        if (!GameObjectUtil.ISNull(_connectedSlot)) _connectedSlot.disconnectBlock();
        gameObject.SetActive(false);

        // Only this overload plays the shoot sound; OnCreateAttack plays it itself before calling
        // Run(col, row).
        AudioController.Play("pm_sfx_in_boomerang_shoot");
    }

    /// <summary>
    /// Same launch as Run(), but silent. OnCreateAttack and CheckIsThereFlamingo use it, and col
    /// and row name the tile the flight starts from.
    /// </summary>
    public override void Run(int col, int row)
    {
        if (!RunEnableState() ||
            !GameObjectUtil.ISNull(_blockCover)) return;
        _targetSlot = null;
        FindTarget();

        CreateActionEffect(col, row);
        if (_connectedSlot) _connectedSlot.disconnectBlock();
        gameObject.SetActive(false);
    }
    
    public override void PlayPlaceReadyEffect()
    {
        var effectName = "FX_Block_B";
        // With code "2" the ready animation is "Block_B_2a"; PlayPlaceEffect later plays
        // "Block_B_2b" on the same effector.
        var animationName = $"Block_B_{Matching_Code}a";
        var effect = Singleton<EffectFactory>.Instance.GetEffectByName(effectName);

        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        // Parented to the block's tile at local origin, so the effect sits on that tile.
        effect.transform.SetParent(tileSlot.transform);
        effect.transform.localPosition = new Vector2(0.0f, 0.0f);

        _placeEffect = effect.GetComponent<Effector>();
        _placeEffect.Play(animationName);
    }
    
    public override void PlaceOnBoard()
    {
        // If a flamingo sits on this tile, the boomerang fires at once and skips the placement
        // animation.
        if(CheckIsThereFlamingo()) return;
        PlayPlaceEffect();
        // Each PlaceOnBoard that gets this far adds one drop lock; PlayPlaceEffect's completion
        // listener removes it, so drops wait for the animation.
        Singleton<DropController>.Instance.AddDropLockCount();
    }

    void PlayPlaceEffect()
    {
        var animationName = $"Block_B_{Matching_Code}b";
        // The listener unregisters itself, returns the effect and releases the drop lock taken in
        // PlaceOnBoard.
        _placeEffect.AddOnCompleteListener(() =>
        {
            _placeEffect.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(_placeEffect.gameObject);
            Singleton<DropController>.Instance.DecreaseDropLockCount();
        });
        // PlaceEffectComplete is called after a fixed 0.516 s, separately from the animation's
        // completion listener.
        Observable.Timer(TimeSpan.FromSeconds(0.516f)).Subscribe(_ =>
        {
        	PlaceEffectComplete();
        });
        _placeEffect.Play(animationName);
    }

    protected bool CheckIsThereFlamingo()
    {
        // Looks at the block registered on this boomerang's own tile.
        var block = Singleton<MapDataManager>.Instance.getTileSlot(col, row).getBlock();
        if (block is BlockFlamingo)
        {
            // The placement effect is returned here because PlayPlaceEffect will not run to return
            // it.
            Singleton<EffectFactory>.Instance.ReturnEffect(_placeEffect.gameObject);
            Run(col, row);
            return true;
        }
        
        return false;
    }

    protected override void Attack(int col, int row)
    {
        if (_targetSlot != null)
        {
            // Locks the target tile for 0.2 s before damaging it.
            _targetSlot.LockByTime(0.2f);
            var bombTile = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
            // col and row are the launch tile captured by CreateActionEffect; if that tile is a
            // splash tile, the target gets a splash tile before it takes damage.
            if (Singleton<MapDataManager>.Instance.IsSplashTile(bombTile))
            {
                _targetSlot.AddSplashTile();
            }
            _targetSlot.OnDamageBy(this);
        }

        // The block is reactivated before it goes back to the factory, and the IsReturnedPool
        // check keeps it from being returned twice.
        if(!IsReturnedPool)
        {       
           gameObject.SetActive(true);
           Singleton<BlockFactory>.Instance.ReturnBlock(this);
        }

        // Clears the flag FindTarget set, so this block can be chosen by later boomerangs.
        if (!GameObjectUtil.ISNull(_targetBlock))
        {
            _targetBlock.WasBooTargeted = false;
        }          
    }

    public override void OnCreateAttack()
    {
        // Takes a fresh boomerang from the factory, places it on this block's position with the
        // same coordinates and matching code, and fires it from here.
        AudioController.Play("pm_sfx_in_boomerang_shoot");

        var bomb =
            Singleton<BlockFactory>.Instance.GetBlock(GameDefine.BOOMERANG) as BlockBoomerang;
        bomb.transform.SetParent(transform);
        bomb.transform.localPosition = new Vector2(0.0f, 0.0f);
        bomb.col = col;
        bomb.row = row;
        bomb.SetMatchingCode(Matching_Code);
        bomb.Run(col, row);
        // The layer is changed after Run, so it applies to the launched copy.
        bomb.ChangeLayer("Effect2");
    }

    private void CreateActionEffect(int col, int row)
    {
        var fromTile = Singleton<MapDataManager>.Instance.getTileSlot(col, row);

        // The action effect goes under the tiles' parent at the launch tile's local position, so
        // it shares the board's coordinate space.
        var effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_BAction");
        var effector = effect.GetComponent<Effector>();
        var tween = effect.GetComponent<BezierMoveTween>();
        var effectName = $"Block_BAction_{Matching_Code}";

        effect.transform.SetParent(fromTile.transform.parent);
        effect.transform.localPosition = fromTile.transform.localPosition;

        // The listener unregisters itself and returns the effect to the pool when the animation
        // ends.
        effector.AddOnCompleteListener(() =>
        {
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
        });
        effector.Play(effectName);

        // The destination is copied as a Vector3 at launch, so the flight ends where the target
        // tile was at that moment.
        Vector3 destPos = _targetSlot.transform.position;
        // The flight takes 0.7 s and bows 1 unit sideways; Attack runs from the tween's
        // completion callback, so damage lands when the flight ends.
        float duration = 0.7f;
        float height = 1f;
        tween.PlayBezier(fromTile.transform.position, destPos,height, duration, () => { Attack(col, row); }, 0.5f);
    }

    private void FindTarget()
    {
        // Clears the previous target block; an empty target tile leaves it null, so Attack skips
        // clearing any flag.
        _targetBlock = null;
        _targetSlot = GetTargetBYOrderOfpriority();
        var block = _targetSlot.getBlock();
        if (!GameObjectUtil.ISNull(block))
        {
            block.WasBooTargeted = true;
            _targetBlock = block;
        }
    }

    private TileSlot GetTargetBYOrderOfpriority()
    {
        // The first mode flag that is true wins, in the order splash, bring-down, tile; if none is
        // set, the default chain is used.
        if (Singleton<IngameDataStorage>.Instance.IsSpashMode)
        {
            return GetSplashModeTarget();
        }
        else if (Singleton<IngameDataStorage>.Instance.IsBringDownMode)
        {
            return GetBringDownTarget();
        }
        else if (Singleton<IngameDataStorage>.Instance.IsTileMode)
        {
            return GetTileModeTarget();
        }
        else
        {
            return GetDefaultModeTarget();
        }
    }

    private TileSlot GetTileModeTarget()
    {
        MapDataManager map = Singleton<MapDataManager>.Instance;
        List<TileSlot> list = Singleton<MapDataManager>.Instance.GetAllSlots();
        List<TileSlot> oneAttackTarget = new List<TileSlot>();
        List<TileSlot> allAttackTarget = new List<TileSlot>();
        for (int i = 0; i < list.Count; i++)
        {
            var tile = list[i];

            var tileCover = tile.GetConnectedTileCover();
            // A null cover also fails the type test, so tiles without a cover are skipped.
            if(false == tileCover is TileHideCover)
                continue;

            if (GameObjectUtil.ISNotNull(tile.getBlock()) && tile.getBlock().WasBooTargeted)
                continue;

            if ((tileCover as TileHideCover).hp == 1)
            {
                oneAttackTarget.Add(tile);
            }
            else
            {
                allAttackTarget.Add(tile);
            }
        }

        int tileIndex = 0;
        if (oneAttackTarget.Count > 0)
        {
            tileIndex = UnityEngine.Random.Range(0, oneAttackTarget.Count);
            return oneAttackTarget[tileIndex];
        }

        if (allAttackTarget.Count > 0)
        {
            tileIndex = UnityEngine.Random.Range(0, allAttackTarget.Count);
            return allAttackTarget[tileIndex];
        }

        return GetDefaultModeTarget();
    }

    private TileSlot GetBringDownTarget()
    {
        MapDataManager map = Singleton<MapDataManager>.Instance;
        List<TileSlot> list = Singleton<MapDataManager>.Instance.GetAllSlots();
        var flamingoBlocks = new List<Block>();
        for (int i = 0; i < list.Count; i++)
        {
            var block = list[i].getBlock();
            if(block is BlockFlamingo)
            {
                flamingoBlocks.Add(block);
            }
        }
        flamingoBlocks.Shuffle();
        for (int i = 0; i < flamingoBlocks.Count; i++)
        {
            var flamingo = flamingoBlocks[i];
            var col = flamingo.col;
            for (int emptyRow = flamingo.row-1; emptyRow >= GameDefine.CURRENT_MIN_ROW; emptyRow--)
            {
                var emptyTile = map.getTileSlot(col, emptyRow);
                var onEmptyTileBlock = emptyTile.getBlock();
                if(GameObjectUtil.ISNotNull(onEmptyTileBlock) && 
                   !onEmptyTileBlock.WasBooTargeted && 
                   onEmptyTileBlock.CanBoomerangTarget &&
                   !emptyTile.IsBoomerangTarget)
                {
                    return emptyTile;
                }
            }
        }

        return GetDefaultModeTarget();
    }

    private TileSlot GetDefaultModeTarget()
    {
        var target = GetGoalTarget();
        if (GameObjectUtil.ISNull(target))
        {
            target = GetObstacleTarget();
            if (GameObjectUtil.ISNull(target))
            {
                target = GetGenralBlockTarget();
                if (GameObjectUtil.ISNull(target))
                {
                    target = GetSpecialBlockTarget();
                    if (GameObjectUtil.ISNull(target))
                    {
                        target = GetRandomTarget();
                    }
                }
            }
        }

        return target;
    }

    private TileSlot GetGoalTarget()
    {
        List<TileSlot> slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        Dictionary<string, int> goalBlocks = Singleton<IngameDataStorage>.Instance.goalBlocks;
        List<TileSlot> goalListOfObstacleBlock = new List<TileSlot>();
        List<TileSlot> goalListOfGeneralBlock = new List<TileSlot>();
        List<TileSlot> goalListOfSpecialBlock = new List<TileSlot>();
        for (int i = 0; i < slotList.Count; i++)
        {
            TileSlot tile = slotList[i];
            if (tile.IsEmpty()) continue;
            Block block = tile.getBlock();

            // A null goal code is skipped before ContainsKey, which throws on a null key.
            if (block.GetSpecData().goal_code == null) continue;
            if (!goalBlocks.ContainsKey(block.GetSpecData().goal_code)) continue;
            if (block.WasBooTargeted) continue;
            if (tile.IsBoomerangTarget) continue;

            if (block is BlockObstacle)
            {
                goalListOfObstacleBlock.Add(tile);
            }
            else if (block is SpecialBlock)
            {
                goalListOfSpecialBlock.Add(tile);
            }
            else if (block is GeneralBlock)
            {
                goalListOfGeneralBlock.Add(tile);
            }
        }

        if (goalListOfObstacleBlock.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, goalListOfObstacleBlock.Count);
            return goalListOfObstacleBlock[index];
        }
        else if (goalListOfSpecialBlock.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, goalListOfSpecialBlock.Count);
            return goalListOfSpecialBlock[index];
        }
        else if (goalListOfGeneralBlock.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, goalListOfGeneralBlock.Count);
            return goalListOfGeneralBlock[index];
        }

        return null;
    }

    private TileSlot GetObstacleTarget()
    {
        var slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        var obstacleSlotList = Singleton<MapDataManager>.Instance.GetObstacleSlots();        
        TileSlot tile = null;
        
        if (obstacleSlotList.Count > 0)
        {
            obstacleSlotList.Shuffle();
            for (int i = 0; i < obstacleSlotList.Count; i++)
            {
                tile = obstacleSlotList[i];
                
                if (tile.getBlock().WasBooTargeted) continue;
                if (tile.IsBoomerangTarget) continue;
                return tile;
            }
        }
        
        return null;
    }

    private TileSlot GetGenralBlockTarget()
    {
        var slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        var generalBlockSlotList = Singleton<MapDataManager>.Instance.GetAllGeneralBlockTiles();
        TileSlot tile = null;

        if (generalBlockSlotList.Count > 0)
        {
            generalBlockSlotList.Shuffle();
            for (int i = 0; i < generalBlockSlotList.Count; i++)
            {
                tile = generalBlockSlotList[i];
                if (tile.getBlock().WasBooTargeted) continue;
                if (tile.IsBoomerangTarget) continue;
                return tile;
            }
        }
        
        return null;
    }
    
    private TileSlot GetSpecialBlockTarget()
    {
        var slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        var specialBlockSlotList = Singleton<MapDataManager>.Instance.GetAllSpecialBlockTiles();
        TileSlot tile = null;
        
        if (specialBlockSlotList.Count > 0)
        {
            specialBlockSlotList.Shuffle();
            for (int i = 0; i < specialBlockSlotList.Count; i++)
            {
                tile = specialBlockSlotList[i];
                if (tile.getBlock().WasBooTargeted) continue;
                // Special blocks must also allow boomerang targeting.
                if (!tile.getBlock().CanBoomerangTarget) continue;
                if (tile.IsBoomerangTarget) continue;
                return tile;
            }
        }
        
        return null;
    }

    private TileSlot GetRandomTarget()
    {
        var slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        var map = Singleton<MapDataManager>.Instance;
        List<TileSlot> list = new List<TileSlot>();
        for (int i = 0; i < slotList.Count; i++)
        {
            var tile = slotList[i];
            if (tile.currentState != TILE_SLOT_STATE.SLEEP && !tile.IsEmpty())
            {
                list.Add(tile);
            }
        }

        if (list.Count > 0)
        {
            var tileIndex = UnityEngine.Random.RandomRange(0, list.Count);
            return list[tileIndex];
        }

        return null;
    }

    /// <summary>
    /// 스플래쉬 모드에서 공격 대상을 구한다.
    /// </summary>
    private TileSlot GetSplashModeTarget()
    {
        // Used only when the boomerang sits on a splash tile. The candidates are OPEN, non-splash,
        // unflagged tiles holding a block that is not a boomerang, mix or toaster. Otherwise, or
        // when none qualify, the default chain is used.
        var slotList = Singleton<MapDataManager>.Instance.GetAllSlots();
        var map = Singleton<MapDataManager>.Instance;
        var currentTile = map.getTileSlot(col, row);
        
        if (map.IsSplashTile(currentTile))
        {
            var splashTargets = slotList.
                    Where(t => !map.IsSplashTile(t)). // 스플래쉬 타일이 아닌 슬롯
                    Where(t => t.currentState == TILE_SLOT_STATE.OPEN). // 연결되어 있는 슬롯
                    Where(t => !t.IsBoomerangTarget). //부메랑 타겟팅된 슬롯
                    Where(t => GameObjectUtil.ISNotNull(t.getBlock()) && !(t.getBlock() is BlockBoomerang)). // 부메랑인 블락은 타겟팅 하지 않음
                    Where(t => GameObjectUtil.ISNotNull(t.getBlock()) && !(t.getBlock() is BlockMix)).       // 믹스도 타겟팅 하지 않음
                    Where(t => GameObjectUtil.ISNotNull(t.getBlock()) && !(t.getBlock() is BlockToaster))       // 토스터도 타겟팅 하지 않음
                ;

            // 스플래쉬 타일과 붙어있는 타일들 중 있으면 
            if (splashTargets.Count() > 0)
            {
                var list = splashTargets.ToList();
                var idx = UnityEngine.Random.Range(0, list.Count);
                
                // The tile is flagged at once, so searches that check IsBoomerangTarget skip it.
                list[idx].IsBoomerangTarget = true;
                return list[idx];
            }
        }
        
        return GetDefaultModeTarget();
    }
    
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        ChangeState(BLOCK_STATE.IDLE);
    }
}
