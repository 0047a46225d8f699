/*
 * Represents one board cell, which owns a connected block and optionally a floor tile, a tile
 * cover and a goal tile, and routes matching and damage to them. The slot's name is set to
 * "col_row" by setCoordi, and that name doubles as the TimeManager key for timed locks and is
 * copied onto connected blocks, so setCoordi must run before LockByTime or AddBlock. State moves
 * between OPEN and LOCK. SLEEP and BLOCKING are left alone by the lock methods, and AddBlock sets
 * OPEN or BLOCKING directly. Layer methods lift a slot's objects into a shared layer with fixed
 * order offsets and later restore them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UniRx;
using DG.Tweening;

/// <summary>
/// NORMAL is an alias of OPEN, with the same value 2, so the two compare equal.
/// </summary>
public enum TILE_SLOT_STATE
{
    BLOCKING,
    SLEEP,
    OPEN,
    LOCK,
    NORMAL = OPEN,
}

public class TileSlot : EventDispatcherGeneric<TileSlot>
{
    [SerializeField]
    Block _connectedBlock = null; 

    [SerializeField]
    public SpriteRenderer tileFrame;

    [SerializeField]
    public SpriteRenderer innterTile;

    [SerializeField]
    public Sprite bg1;

    [SerializeField]
    public Sprite bg2;

    [SerializeField]
    public SpriteMask mask;

    public bool isBottom = false;

    public bool IsBoomerangTarget = false;

    /// <summary>
    /// Stays -1 until setCoordi runs.
    /// </summary>
    int _col = -1;
    public int col { get { return _col; } }

    int _row = -1;
    public int row { get { return _row; } }

    public TILE_SLOT_STATE currentState;

    public BlockSpawner blockSpawner;

    /// <summary>
    /// Largest duration requested by LockByTime, cleared only by UnLock; IsLock reads it rather
    /// than currentState.
    /// </summary>
    float Lock_Duration;

    IDisposable _disposable;

    Tile _connectedTile;

    TileHideGoal _tileModeGoalTile;

    Tile _connectedTileCover;

    public string Matching_code
    {
        get
        {
            // An empty slot yields an empty string rather than null.
            if (GameObjectUtil.ISNull(_connectedBlock)) return string.Empty;
            return _connectedBlock.Matching_Code;
        }
    }

    public string code
    {
        get
        {
            if (_connectedBlock == null) return string.Empty;
            return _connectedBlock.code;
        }
    }

    public bool IsEmpty()
    {
        return GameObjectUtil.ISNull(_connectedBlock);
    }

    public bool IsSleep
    {
        get
        {
            return this.currentState == TILE_SLOT_STATE.SLEEP;
        }
    }

    #region Change Layer
    
    /// <summary>
    /// The inner tile is drawn one order above the slot's own renderer, so it stays on top after a
    /// layer change.
    /// </summary>
    public void ChangeLayer(string layerName, int order)
    {
        var sr = GetComponent<SpriteRenderer>();
        
        sr.sortingLayerName = layerName;
        sr.sortingOrder = order;

        this.innterTile.sortingLayerName = layerName;
        this.innterTile.sortingOrder = order + 1;
    }

    /// <summary>
    /// Stacks the attached objects above the given order: for 10, the tile cover gets 11, the block
    /// 12 and the block cover 13. The slot's own renderer and floor tile are not changed here.
    /// </summary>
    public void ChangeAllObjectLayer(string layerName, int order)
    {
        if (GameObjectUtil.ISNotNull(_connectedTileCover))
        {
            _connectedTileCover.ChangeLayer(layerName, order + 1);
        }

        if (GameObjectUtil.ISNotNull(_connectedBlock))
        {
            _connectedBlock.ChangeLayer(layerName, order + 2);
            
            if (GameObjectUtil.ISNotNull(_connectedBlock.GetBlockCover()))
            {
                _connectedBlock.GetBlockCover().ChangeLayer(layerName, order + 3);
            }
        }
    }

    public void ChangeAllObjectPrevLayer()
    {
        // Restores the slot itself to layer "Tile" at order 0, then lets each attached object
        // restore its own previous layer.
        this.ChangeLayer("Tile", 0);
        if (GameObjectUtil.ISNotNull(_connectedTile)) _connectedTile.ChangePrevLayer();
        if (GameObjectUtil.ISNotNull(_connectedTileCover)) _connectedTileCover.ChangePrevLayer();

        if (!this.IsEmpty())
        {
            _connectedBlock.ChangePrevLayer();
            if (GameObjectUtil.ISNotNull(_connectedBlock.GetBlockCover()))
            {
                _connectedBlock.GetBlockCover().ChangePrevLayer();
            }
        }
    }

    #endregion

    Transform _AdjacencySpecialBlockEffect;

    public void AddAdjacencySpecialBlockEffect()
    {
        // At most one hint effect exists per slot, so repeated calls keep the first instance.
        if ( _AdjacencySpecialBlockEffect == null)
        {
            var effect = EffectFactory.Instance.GetEffectByName("FX_BlockSPHint");
            effect.SetParent(this.transform);
            effect.localPosition = Vector2.zero;
            _AdjacencySpecialBlockEffect = effect;
        }
    }

    public void RemoveAdjacencySpecialBlockEffect()
    {
        if (_AdjacencySpecialBlockEffect != null)
        {
            // The effect goes back to the factory pool, and the field is cleared so a later Add
            // can fetch a new one.
            EffectFactory.Instance.ReturnEffect(_AdjacencySpecialBlockEffect.gameObject);
            _AdjacencySpecialBlockEffect = null;
        }
    }

    public bool HasAdjacencySpecialBlockEffect()
    {
        if ( _AdjacencySpecialBlockEffect != null )
        {
            return true;
        }
        else { return false; }
    }

    public void Blocking()
    {
        this.currentState = TILE_SLOT_STATE.BLOCKING;
        // The whole GameObject is deactivated, so the slot no longer updates or renders.
        gameObject.SetActive(false);
    }

    public void Sleep()
    {
        this.currentState = TILE_SLOT_STATE.SLEEP;
        // Unlike Blocking, the slot stays active; its mask is enabled and its backgrounds are
        // hidden.
        this.mask.enabled = true;
        this.HideBG();
    }

    public void HideBG()
    {
        this.innterTile.enabled = false;
        this.tileFrame.enabled = false;
    }

    public void Lock()
    {
        // Only OPEN or LOCK slots can be locked; sleeping and blocking slots keep their state.
        if (this.currentState == TILE_SLOT_STATE.SLEEP || this.currentState == TILE_SLOT_STATE.BLOCKING) return;
        this.currentState = TILE_SLOT_STATE.LOCK;
    }

    public void UnLock()
    {
        if (currentState == TILE_SLOT_STATE.SLEEP || currentState == TILE_SLOT_STATE.BLOCKING) return;
        Lock_Duration = 0;
        this.currentState = TILE_SLOT_STATE.OPEN;
    }

    public bool IsLock()
    {
        // True only for timed locks; a slot locked through Lock() has state LOCK but still reports
        // false here.
        return this.Lock_Duration > 0;
    }

    void OnTickLockTimer(float time)
    {
        // At zero the slot unlocks and both the listener and the counter under its name are
        // removed, so a later LockByTime creates a new counter.
        if (time <= 0)
        {
            UnLock();
            TimeManager.RemoveTickListener(this.name, OnTickLockTimer);
            TimeManager.Remove(this.name);
            return;
        }
        // Each tick re-applies LOCK, so an UnLock during the countdown is overridden on the next
        // tick.
        this.currentState = TILE_SLOT_STATE.LOCK;
    }

    public void LockByTime(float duration)
    {
        if (currentState == TILE_SLOT_STATE.SLEEP || currentState == TILE_SLOT_STATE.BLOCKING) return;
        this.currentState = TILE_SLOT_STATE.LOCK;
        this.Lock_Duration = Mathf.Max(this.Lock_Duration, duration);
        // A running lock is only lengthened: with 1.5 s remaining, a 1.0 s request leaves it
        // unchanged, while a 3.0 s request refreshes it to 3.0 s.
        if (TimeManager.Contain(this.name))
        {
            var remainTime = TimeManager.getRemainTime(this.name);
            if (duration > remainTime)
            {
                TimeManager.RefreshTime(this.name, duration);
            }
        }
        else
        {
            // New counters tick every 0.1 s and are keyed by the "col_row" name.
            TimeManager.Add(this.name, duration, 0.1f);
            TimeManager.AddTickListener(this.name, OnTickLockTimer);
        }
    }

    Block _lastConnectedBlock;
    public Block GetLastBlock()
    {
        return this._lastConnectedBlock;
    }

    public bool IsExitLastBlock()
    {
        // True when the last block is gone, inactive or idle, or when it has moved at least one
        // block spacing away from the slot.
        if (this._lastConnectedBlock == null) return true;
        if (this._lastConnectedBlock.gameObject.activeSelf == false) return true;
        if (this._lastConnectedBlock.currentDropState == BLOCK_DROP_STATE.IDLE) return true;
        float distance = Vector2.Distance(this.transform.position, this._lastConnectedBlock.transform.position);
        return distance >= IngameConfig.Instance.Block_Between_Distance;
    }

    public void setCoordi(Coordi coordi)
    {
        this._col = coordi.col;
        this._row = coordi.row;
        // The name is used as the timer key and block name, so coordinates must be set before
        // either is used.
        this.name = this._col + "_" + this._row;
        // Alternates backgrounds in a checkerboard: (2,3) sums to 5, which is odd, so it gets bg2.
        if ((this._col + this._row) % 2 == 0)
        {
            innterTile.sprite = this.bg1;
        }
        else
        {
            innterTile.sprite = this.bg2;
        }
    }

    public Block getBlock()
    {
        return _connectedBlock;
    }

    /// <summary>
    /// Set only through connectBlockCover; GetCover ignores it and asks the connected block
    /// instead.
    /// </summary>
    Block _connectedBlockCover = null;
    public Block GetCover()
    {
        if (!GameObjectUtil.ISNull(this._connectedBlock))
        {
            return this._connectedBlock.GetBlockCover();
        }
        return null;
    }
    private MapDataManager _mapDataManager;

    void Start()
    {
        this._mapDataManager = MapDataManager.Instance;
    }

    void RemoveBlockForDropTest()
    {
        System.TimeSpan tspan = System.TimeSpan.FromSeconds(0.5f);
        // Every 0.5 s, Random.Range(0, 5) returns 0 to 4, so there is a 1-in-5 chance to match an
        // idle GeneralBlock. AddTo ends the subscription with this component.
        Observable.Interval(tspan).Subscribe(
            _ =>
        {
            if (UnityEngine.Random.Range(0, 5) < 1)
            {
                if (this._connectedBlock != null && this._connectedBlock.currentDropState == BLOCK_DROP_STATE.IDLE)
                {
                    if (this._connectedBlock is GeneralBlock)
                    {
                        this._connectedBlock.OnMatching(true);
                    }
                }
            }
        }
        ).AddTo(this);
    }

    //폭발시
    public void OnMatching(bool UseEffect)
    {
        // The tile-mode ice is hit before the block, even when the slot is empty.
        AttackTileModeIce();
        if (this._connectedBlock != null)
        {
            this._connectedBlock.OnMatching(UseEffect);
        }
    }

    //폭발시 일반 이펙트 // 간헐적으로 매칭효과 안주는 경우있어서 넣었음
    public void OnMatching()
    {
        AttackTileModeIce();
        if (this._connectedBlock != null)
        {
            this._connectedBlock.OnMatching(true);
        }
    }

    //위에서 피격시
    public void OnMatchingAround()
    {
        // A cover that reacts to neighbouring matches takes the hit instead of the block; the
        // block is asked only when there is no such cover.
        if (!this.IsEmpty())
        {
            var cover = this._connectedBlock.GetBlockCover();
            if (cover != null && cover is IMatchingAroundObs)
            {
                (cover as IMatchingAroundObs).OnMatchingAround();
            }
            else if (this._connectedBlock is IMatchingAroundObs)
            {
                (this._connectedBlock as IMatchingAroundObs).OnMatchingAround();
            }
        }
    }

    /// <summary>
    /// 블록에 데미지를 준다.
    /// </summary>
    public void OnDamageBy(Block block)
    {
        AttackTileModeIce();
        if (this._connectedBlock != null)
        {
            this._connectedBlock.OnDamageBy(block);
        }
        
        // The boomerang flag is cleared one frame later rather than at once.
        if (block is BlockBoomerang)
        {
            Observable.TimerFrame(1).Subscribe(_ =>
            {
                this.IsBoomerangTarget = false;
            });
        }
    }

    public void OnDamageBy(Tile tile)
    {
        // Tile-caused damage skips the ice attack and passes no source block.
        if (this._connectedBlock != null)
        {
            this._connectedBlock.OnDamageBy(null);
        }
    }

    public bool IsSafetyArea()
    {
        if (!this.IsEmpty())
        {
            // The block counts as settled when it sits within 0.2 units of the slot's centre.
            if (MathUtil.GetDistance(this.transform.position, this._connectedBlock.transform.position) < 0.2f)
            {
                return true;
            }
        }
        return false;
    }

    public void OnDamgeByItem(HardItemController itemController)
    {
        AttackTileModeIce();

        // The ice is still attacked on a sleeping slot, but the block is damaged only when the
        // slot is not sleeping.
        if (this._connectedBlock != null && currentState != TILE_SLOT_STATE.SLEEP)
        {
            this._connectedBlock.OnDamageByItem(itemController);
        }
    }

    public void AttackTileModeIce()
    {
        if (GameObjectUtil.ISNotNull(_connectedTileCover))
        {
            if (GameObjectUtil.ISNotNull(_connectedBlock))
            {
                // The ice is protected while the block has a cover or is not a matching block; an
                // empty slot always damages it.
                if (GameObjectUtil.ISNotNull(_connectedBlock.GetBlockCover()) || (! _connectedBlock.IsMatchingBlock))
                {
                    return;
                }
            }

            _connectedTileCover.OnDamage(null);
        }
    }

    /// <summary>
    /// 줄칫솔과 맞을때.
    /// </summary>
    public void ChangeBlockByWild(Block wild, Block changeBlock)
    {
        Block cover = null;
        if (!this.IsEmpty())
        {
            // The cover is detached before ChangeBlock, so DestroyBlock returns only the old block
            // to the factory.
            cover = this.GetCover();
            this.getBlock().DisconnectBlockCover();
        }

        this.ChangeBlock(changeBlock);

        // The cover is reattached to the new block, then hit once, only if it is a matching block;
        // otherwise it is not put back on the slot.
        if (!GameObjectUtil.ISNull(cover) && cover.IsMatchingBlock)
        {
            this.AddBlockCover(cover);
            this.OnDamageBy(wild);
        }
    }

    /// <summary>
    /// slot에 연결된 블록을 제거하고 새로운 블록을 생성한다.
    /// 기존 블록은 restore.
    /// </summary>
    public void ChangeBlock(Block block)
    {
        // The old block is returned to the factory and disconnected before the replacement is
        // attached.
        this.DestroyBlock();
        this.AddBlock(block);
    }

    public void AddBlock(Block block)
    {
        // Code "0" marks a cell with no playable space; the slot is switched off and the block is
        // neither parented nor connected.
        if (block.code == "0")
        {
            gameObject.SetActive(false);
            this.currentState = TILE_SLOT_STATE.BLOCKING;
            return;
        }

        this.currentState = TILE_SLOT_STATE.OPEN;
        // The block takes the slot's coordinates and is centred under it before connecting.
        block.col = col;
        block.row = row;
        block.transform.SetParent(this.transform);
        block.transform.localPosition = new Vector2(0, 0);
        connectBlock(block);
    }

    public void connectBlock(Block block)
    {
        this._connectedBlock = block;
        // The last-block reference outlives disconnectBlock, so IsExitLastBlock can track a block
        // that has moved on.
        this._lastConnectedBlock = block;
        block.name = this.name;
        block.ConnectSlot(this);
    }

    public void disconnectBlock()
    {
        if (this._connectedBlock != null)
        {
            this._connectedBlock.DisConnectSlot();
            this._connectedBlock = null;
        }
    }

    public void DestroyBlock()
    {
        // ReferenceEquals tests only the C# reference, bypassing Unity's overloaded equality for
        // destroyed objects.
        if (!ReferenceEquals(this._connectedBlock, null))
        {
            BlockFactory.Instance.ReturnBlock(this._connectedBlock);
            this.disconnectBlock();
        }
    }

    public void connectBlockOnLevelStart(Block block)
    {
        // Unlike AddBlock, this neither reparents nor repositions the block or changes the slot
        // state.
        this.connectBlock(block);
    }

    public void AddTile(Tile tile)
    {
        tile.transform.transform.SetParent(this.transform);
        tile.transform.localPosition = new Vector2(0, 0);
        ConnectTile(tile);
        // The tile is told about the attachment after it is parented and connected; TileSplash
        // plays its sound here.
        tile.OnAttchedTile(this);
    }

    public void ConnectTile(Tile tile)
    {
        _connectedTile = tile;
        tile.ConnecTileSlot(this);
    }

    public Tile GetConnectedTile()
    {
        return _connectedTile;
    }

    public void DisConnectedTile()
    {
        _connectedTile = null;
    }

    public void AddSplashTile()
    {
        // No splash on inactive or sleeping slots, on an existing splash, or under a non-matching
        // block.
        if (this.currentState == TILE_SLOT_STATE.BLOCKING || this.currentState == TILE_SLOT_STATE.SLEEP)
        {
            return;
        }
        if (this._connectedTile != null && this._connectedTile is TileSplash)
        {
            return;
        }
        if (this._connectedBlock != null && this._connectedBlock.IsMatchingBlock == false)
        {
            return;
        }

        TileSplash tile = TileFactory.Instance.GetTileByName(GameDefine.TILE_SPLASH_CODE) as TileSplash;
        AddTile(tile);
        tile.col = this.col;
        tile.row = this.row;

        // Each new splash tile is counted toward the splash goal once.
        Singleton<IngameDataStorage>.Instance.CollectGoal(GameDefine.TILE_SPLASH_CODE, true);
    }

    void BreakTileModeIce()
    {
        // A hide-cover tile or a non-matching block shields the ice; otherwise it is attacked
        // once.
        if (this._connectedTile != null && this._connectedTile is TileHideCover)
        {
            return;
        }

        if (this._connectedBlock != null && this._connectedBlock.IsMatchingBlock == false)
        {
            return;
        }

        AttackTileModeIce();
    }

    public bool IsSplashTile
    {
        get
        {
            return _connectedTile is TileSplash;
        }
    }

    public void AddTileModeGoalTile(TileHideGoal tile)
    {
        // The goal tile is also connected as the floor tile through AddTile, so GetConnectedTile
        // returns it as well.
        this._tileModeGoalTile = tile;
        AddTile(tile);
    }

    public TileHideGoal GetTileModeGoalTile()
    {
        return this._tileModeGoalTile;
    }

    public void ConnectTileModeGoalTle(TileHideGoal tile)
    {
        this._tileModeGoalTile = tile;
    }

    public void DisConnectTileModeGoalTile()
    {
        this._tileModeGoalTile = null;
    }

    public void AddTileCover(Tile tileCover)
    {
        tileCover.transform.transform.SetParent(this.transform);
        tileCover.transform.localPosition = new Vector2(0, 0);
        ConnectTileCover(tileCover);
    }

    public void ConnectTileCover(Tile tileCover)
    {
        this._connectedTileCover = tileCover;
        tileCover.ConnecTileSlot(this);
    }

    public Tile GetConnectedTileCover()
    {
        return this._connectedTileCover;
    }

    public void DisConnectedTileCover()
    {
        this._connectedTileCover = null;
    }

    /// <summary>
    /// 아무런 Match블록이 없을때는 -> Match 블록을 하나 넣는다. + 미라
    /// 생강나무등의 GeneralBlock이 있을때는 -> 미라 + 미라
    /// </summary>
    public void AddBlockCover(Block block)
    {
        // An empty slot first gets a random block, so the cover always has a host block.
        if (GameObjectUtil.ISNull(this._connectedBlock))
        {
            this.AddBlock(BlockFactory.Instance.GetRandomBlock());
        }
        // The cast yields null when the argument is not a BlockCover.
        this._connectedBlock.AddBlockCover(block as BlockCover);
    }

    public void connectBlockCover(Block block)
    {
        this._connectedBlockCover = block;
        block.ConnectSlot(this);
    }

    public void disConnectBlockCover()
    {
        if (this._connectedBlockCover != null)
        {
            this._connectedBlockCover.DisConnectSlot();
            this._connectedBlockCover = null;
        }
    }

    Block GetBlockFromTile(TileSlot tile)
    {
        Block retVal = null;
        if (tile != null)
        {
            retVal = tile.getBlock();
        }
        return retVal;
    }

    public void ComboCheck()
    {
        // Notifies this slot's listeners that a dropping block has arrived, so combos can be
        // checked.
        this.DispatchEvent(BLOCK_EVENT_TYPE.COMBO_CHECK_ON_DROP_ARRIVE, this);
    }

    void OnDestroy()
    {
        // Clears any lock counter under this slot's name, so it does not keep ticking after the
        // slot is gone.
        TimeManager.RemoveTickListener(this.name, OnTickLockTimer);
        TimeManager.Remove(this.name);
    }

}
