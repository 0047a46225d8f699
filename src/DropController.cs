/*
 * Decides when the board has settled and then advances the game to the SHUFFLE step. LevelStart
 * must run first: it caches the tile list and starts a check every 10 frames, which execute arms.
 * A pass proceeds only if no tile is LOCK and no block on a tile is in a non-IDLE drop state.
 * Pending work is then handled one kind per pass (digging TNTs, then waiting specials, then
 * waiting out collecting effects) before NextLogic disarms the check. A positive drop lock count
 * suspends checking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UniRx;

public class DropController : Singleton<DropController>, IController, IFlowController, IUpdateController
{
    LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.DROP;
    MapDataManager _mapDataManager;
    
    List<SpecialBlock> _standbySpecialBlocks = new List<SpecialBlock>();

    List<IDiggingBlock> diggingTNTS = new List<IDiggingBlock>();
    List<TileSlot> allTiles;

    List<GameObject> _collectingEffectObject = new List<GameObject>();

    bool _isCheckEnable;

    static bool _DROP_LOCK;
    public LOGIC_SEQUENCE logicSequence { get { return _logicSequence; } }

    #region Count 기반의 락
    int drop_lock_count = 0;
    /// <summary>
    /// Each Add should be matched by a Decrease; checks run only at 0, and Decrease clamps at zero
    /// instead of going negative.
    /// </summary>
    public void AddDropLockCount() 
    {
        drop_lock_count ++;
    }
    public void DecreaseDropLockCount() 
    {
        drop_lock_count --;
        if(drop_lock_count<=0) 
        {
            ClearDropLockCount();
        }
    }
    public void ClearDropLockCount() 
    {
        drop_lock_count = 0;
    }
    #endregion
    public void AddCollectingEffect(GameObject go) {
        _collectingEffectObject.Add(go);
    }
    public void RemoveCollectingEffect(GameObject go) {
        _collectingEffectObject.Remove(go);
    }
    public void AddPlaceReadySpecialBlock(SpecialBlock block)
    {
        block.PlayPlaceReadyEffect();
        _standbySpecialBlocks.Add(block);
    }
    public void AddDiggingTNT(IDiggingBlock tnt)
    {
        CollectionUtil.AddUnique(diggingTNTS, tnt);
    }
    public void RemoveDiggingTNT(BlockTNT tnt)
    {
        diggingTNTS.Remove(tnt);
    }
   

    public void Init()
    {
    }

    /// <summary>
    /// Arms the completion check; the observer data is not used.
    /// </summary>
    public void execute(ObserverData data)
    {
        _isCheckEnable = true;
    }
    private void AddDropCompleteCheckTimer() 
    {
        // The filters run every 10 frames, and the subscription ends when this controller is
        // destroyed.
        Observable.TimerFrame(10).RepeatUntilDestroy(this) 
        .Where(_ => _isCheckEnable == true)
        .Where(_ => !LevelResultChecker.level_finish)
        .Where(_ => drop_lock_count == 0)
        .Subscribe(__ =>
        {
            CheckDropComplete();
        }).AddTo(this);

    }

    public void OnUpdate()
    {
        
    }

    private void CheckDropComplete()
    {
        if(LevelResultChecker.level_finish || !_isCheckEnable)
        {
            return;
        }
        // Any LOCK tile or moving block aborts this pass; the next timer tick tries again.
        for(int i = 0; i < allTiles.Count; i++) 
        {
            TileSlot tile = allTiles[i];
            Block checkBlock = tile.getBlock();
            
            if(tile.currentState == TILE_SLOT_STATE.LOCK) {
                return;
            }
            
            if(checkBlock != null && checkBlock.currentDropState != BLOCK_DROP_STATE.IDLE) {
                return;
            }
        }

        // Only one kind of pending work is handled per pass, and the board must settle again
        // before the next kind is handled.
        if(diggingTNTS.Count > 0)
        {
            BoomDiggingTNTs();
            return;
        }
        else if(_standbySpecialBlocks.Count > 0) {
            PlaceReadySpecialBlock();
            return;
        }
        else if(_collectingEffectObject.Count > 0)
        {
            return;
        }
        NextLogic();
    }
    
    void BoomDiggingTNTs()
    {
        for(int i =0; i < diggingTNTS.Count; i++) 
        {
            diggingTNTS[i].BoomDigging();
            
        }
        diggingTNTS.Clear();
    }

    void PlaceReadySpecialBlock()
    {
        for(int i =0; i < _standbySpecialBlocks.Count; i++) 
        {
            SpecialBlock specialBlock = _standbySpecialBlocks[i];
            int col = specialBlock.col;
            int row = specialBlock.row;
            // The block currently at the special's coordinates is forced to trigger first: a TNT
            // detonates, a UFO attacks.
            Block block = _mapDataManager.getTileSlot(col, row).getBlock();
            if (GameObjectUtil.ISNotNull(block))
            {
                if (block is BlockTNT)
                {
                    (block as BlockTNT).ForceOneStepBoomAndDestory();
                }
                else if (block is BlockUFO)
                {
                    (block as BlockUFO).ForceAttack();
                }
            }
            specialBlock.PlaceOnBoard();
        }
        
        if(_standbySpecialBlocks.Count > 0) {
            AudioController.Play("pm_sfx_in_blcok_common_recreation");
        }
        // The delayed clear takes only this batch, so a special queued meanwhile is still placed.
        var placedBlocks = new List<SpecialBlock>(_standbySpecialBlocks);
        _standbySpecialBlocks.Clear();
        Observable.Timer(System.TimeSpan.FromSeconds(0.7f)).Subscribe( _ => {
            _standbySpecialBlocks.RemoveAll(placedBlocks.Contains);
        });
    }

    void NextLogic()
    {
        _isCheckEnable = false;
          Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.SHUFFLE, default(ObserverData), true);
    }
    public void LevelStart()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
        allTiles = _mapDataManager._mapTileSlot1D;
        AddDropCompleteCheckTimer();
    }

    public void LevelFinish()
    {
    }
}
