/*
 * Base class for pooled board blocks. It holds grid coordinates, spec data, a sprite icon and an
 * optional cover, and hands falling to a per-block BlockDropModule3 that is ticked every
 * FixedUpdate. Cover-aware properties such as IsMatchingBlock and IsDropEnableBlock let a cover
 * veto what the spec says. Blocks come from BlockFactory: SetData must supply specData before
 * anything reads it, ShowFromPool reactivates and redraws the block, and OnReturnToPool resets
 * state, layer, scale, slot link and coordinates. Damage, matching and break hooks are empty
 * virtuals for subclasses, while the base supplies the goal-collection flight toward the goal
 * icon.
 */
using UnityEngine;
using DG.Tweening;

public class Block  : EventDispatcher
{
    /// <summary>
    /// Grid position copied from the connected slot by ConnectSlot, and reset to -1 by
    /// OnReturnToPool.
    /// </summary>
    public int col;
    public int row;
    
    [SerializeField]
    public string viewCode = "";
    
    
    /// <summary>
    /// Setting the flag pauses the drop when true and resumes it when false, but only for
    /// drop-enabled blocks. DropReStart only resumes from PAUSE, so clearing the flag on a block
    /// that was never paused leaves its drop state alone.
    /// </summary>
    public virtual bool WasBooTargeted
    {
        get { return _wasBooTargeted; }
        set
        {
            _wasBooTargeted = value;
            if (IsDropEnableBlock)
            {
                if(value)
                    DropPause();
                else
                    DropReStart();    
            }
        }
    }

    public bool CanBoomerangTarget
    {
        get
        {
            return specData.CanBoomerangTarget;
        }
    }
    
    /// <summary>
    /// A cover that is not itself matching makes the whole block unmatchable; with no cover the
    /// spec's flag decides.
    /// </summary>
    public virtual bool IsMatchingBlock
    {
        get
        {
            if (!GameObjectUtil.ISNull(_blockCover))
            {
                if (!_blockCover.IsMatchingBlock) return false;
            }
            return specData.ISMatchingBlock;
        }
    }

    /// <summary>
    /// These three pass-throughs read dropModule directly and throw if it is null, unlike
    /// currentDropState.
    /// </summary>
    public float dropSpeed
    {
        get { return dropModule.dropSpeed; }
    }

    public float velocity
    {
        get { return dropModule.velocity; }
    }

    public BLOCK_DROP_DIRECTION drop_direction
    {
        get { return dropModule._drop_direction; }
    }

    public BLOCK_STATE currentState;
    public BlockDropModule3 dropModule;

    public virtual string Matching_Code
    {
        get {
            return code;
        }
    }

    public BLOCK_DROP_STATE currentDropState
    {
        get
        {
            // Reports IDLE while no drop module exists yet, for example before Awake has run.
            if (dropModule == null) return BLOCK_DROP_STATE.IDLE;
            return dropModule.currentDropState;
        }
    }
    
    protected BlockSpec specData;
    protected TileSlot _connectedSlot;
    protected SpriteRenderer _icon;

    public string prevLayerName;
    public int prevOrderInLayer;

    //블럭 커버
    protected BlockCover _blockCover;
    
    protected bool _wasBooTargeted = false;

    /// <summary>
    /// True between OnReturnToPool and ShowFromPool. BlockSpawner reads it to treat a pooled block
    /// as no longer occupying the spawn area.
    /// </summary>
    public bool IsReturnedPool;

    public bool HasSplashPower;

    private void Awake()
    {
         InitOnAwake();
    }

    /// <summary>
    /// An override that skips this base call leaves dropModule null. ChangeDropState, DropPause and
    /// currentDropState tolerate that, but FixedUpdate then does nothing.
    /// </summary>
    protected virtual void InitOnAwake()
    {
        dropModule = new BlockDropModule3(this);
        _icon = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// SetIcon reads specData.blockAtlas, so SetData must have run before a pooled block is shown.
    /// </summary>
    public virtual void ShowFromPool()
    {
        IsReturnedPool = false;
        gameObject.SetActive(true);
        SetIcon(code);
        ShowIcon();
    }

    private bool _isShakeTweening = false;
    public void Shake()
    {
        // Ignores new shake requests while a shake tween is running; the tween's completion
        // callback clears the guard.
        if (_isShakeTweening) return;
        _isShakeTweening = true;
        GameObjectUtil.DoShakeRotationZ(transform, () => _isShakeTweening = false);
    }
    
    /// <summary>
    /// Looks up the sprite by name in the spec's atlas. It does nothing when the object has no
    /// SpriteRenderer.
    /// </summary>
    public virtual void SetIcon(string spriteName)
    {
        if (_icon != null)
        {
            _icon.sprite = specData.blockAtlas.GetSprite(spriteName);
        }
    }

    public void HideIcon()
    {
        if (_icon != null)
        {
            _icon.enabled = false;
        }
    }

    public void ShowIcon()
    {
        if (_icon != null)
        {
            _icon.enabled = true;
        }
    }

    /// <summary>
    /// Unlike the other icon helpers there is no null guard here, so a block without a
    /// SpriteRenderer throws.
    /// </summary>
    public Sprite GetIcon()
    {
        return _icon.sprite;
    }

    public virtual void SetData(BlockSpec specData)
    {
        viewCode = specData.code;
        this.specData = specData;
    }

    public BlockSpec GetSpecData()
    {
        return specData;
    }

    /// <summary>
    /// Copies the slot's coordinates and renames this GameObject after the slot. It only sets the
    /// block's side of the link; nothing here tells the slot about the block.
    /// </summary>
    public void ConnectSlot(TileSlot slot)
    {
        _connectedSlot = slot;
        col = slot.col;
        row = slot.row;
        name = _connectedSlot.name;
    }

    public TileSlot getConnectedSlot()
    {
        return _connectedSlot;
    }
    

    /// <summary>
    /// Saves the current layer and order before overwriting them, so a second call replaces the
    /// saved values with the intermediate ones.
    /// </summary>
    public void ChangeLayer(string layerName, int order = 0)
    {
        if (_icon != null)
        {
            prevLayerName = _icon.sortingLayerName;
            prevOrderInLayer = _icon.sortingOrder;

            _icon.sortingLayerName = layerName;
            _icon.sortingOrder = order;
        }
    }

    /// <summary>
    /// Applies the spec's default layer and order, which also stores the values currently in use
    /// into prevLayerName and prevOrderInLayer.
    /// </summary>
    public void ChangePrevLayer()
    {
        ChangeLayer(specData.default_layer_name, specData.default_order_in_layer);
    }

    public string GetCurrentLayer()
    {
        return _icon.sortingLayerName;
    }

    public int GetCurrentSortingOrder()
    {
        return _icon.sortingOrder;
    }

    /// <summary>
    /// Runs a two-step tween: a 0.1 s recoil away from the target, then a 0.3 s move onto it. On
    /// arrival it invokes onComplete and then returns this block to the factory.
    /// </summary>
    public void MergeToSpecialBlock(TileSlot targetSlot, System.Action onComplete)
    {
        Vector3 target = targetSlot.transform.position;
        Vector3 org = transform.position;
        // The recoil point is 0.3 units back along the line to the target. For org (0,0) and
        // target (1,0) this gives (-0.3,0).
        Vector3 up = (target - org).normalized * -0.3f + org;
        transform.DOMove(up, 0.1f, false).OnComplete(() =>
        {
            transform.DOMove(targetSlot.transform.position, 0.3f, false).OnComplete(() =>
            {
                onComplete();
                Singleton<BlockFactory>.Instance.ReturnBlock(this);
            });
        });
    }

    public bool IsDropEnableFromSpecData
    {
        get { return specData.IsDropEnable; }
    }

    public string code
    {
        get { return specData.code; }
    }

    /// <summary>
    /// Parents the cover under this block at the local origin and gives the cover a back-reference
    /// to this block.
    /// </summary>
    public void AddBlockCover(BlockCover blockCover)
    {
        _blockCover = blockCover;
        _blockCover.transform.SetParent(transform);
        _blockCover.transform.localPosition = new Vector2(0, 0);
        _blockCover.ConnectedParentBlock(this);
    }

    public BlockCover GetBlockCover()
    {
        return _blockCover;
    }

    /// <summary>
    /// Only drops the reference; the cover object is left to whoever owns it now. DestroyBlockCover
    /// below returns the cover to the factory instead.
    /// </summary>
    public void DisconnectBlockCover()
    {
        _blockCover = null;
    }

    public void DestroyBlockCover()
    {
        Singleton<BlockFactory>.Instance.ReturnBlock(_blockCover);
        _blockCover = null;
    }

    public virtual void OnDamageByItem(HardItemController controller)
    {
        
    }
    
    /// <summary>
    /// The base block ignores wind press itself and only forwards it to a cover when one exists.
    /// </summary>
    public virtual void OnDamageByWindPress(Block block)
    {
        if(GameObjectUtil.ISNotNull(_blockCover))
        _blockCover.OnDamageByWindPress(block);
    }
    
    
    public virtual void OnDamageBy(Block block)
    {
        // Damage is ignored for a block that is not in a slot; otherwise the base only marks it
        // ON_DAMAGE.
        if (_connectedSlot == null) return;
        ChangeState(BLOCK_STATE.ON_DAMAGE);
    }

    public virtual void OnDestroyBySpecialBlock()
    {
        
    }

    public virtual void OnCompleteSpecialBlocksEffect()
    {
        
    }

    public virtual void ChangePreviewIcon(string targetCode)
    {
        
    }

    /// <summary>
    /// Drives falling at the physics tick rate through the drop module.
    /// </summary>
    private void FixedUpdate()
    {
        if (dropModule != null)
        {
            dropModule.OnUpdate();    
        }
    }

    public virtual void OnDropArrive()
    {
       // Landing triggers the connected slot's combo check; a block with no slot skips it.
       if(_connectedSlot != null){
            _connectedSlot.ComboCheck();
        }
    }

    public virtual bool IsDropEnableBlock
    {
        get
        {
            if (!GameObjectUtil.ISNull(_blockCover))
            {
                if(!_blockCover.IsDropEnableBlock) return false;    
            }

            return specData.IsDropEnable;
        }
    }
    

    
    public virtual void OnMatching(bool useEffect = true)
    {
        
    }

    /// <summary>
    /// Returns true when the cover consumes the match, telling callers such as GeneralBlock to skip
    /// their own matching. Direct-matching covers are notified through OnMatching. Around-matching
    /// covers absorb the match without being notified. Any other cover type, or no cover, returns
    /// false.
    /// </summary>
    public virtual bool CheckBlockCoverOnMatching()
    {
        if (_blockCover != null)
        {
            if (_blockCover is IMatchingDirectObs)
            {
                _blockCover.OnMatching();
                return true;
            }

            if (_blockCover is IMatchingAroundObs)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Any cover absorbs the hit completely, and the block reports that it was shielded.
    /// </summary>
    public virtual bool CheckBlockCoverOnDamage(Block block)
    {
        if (_blockCover != null)
        {
            _blockCover.OnDamageBy(block);
            return true;
        }

        return false;
    }
    
    public virtual void CollectGoal(bool isDisplayUpdateRightNow = false)
    {
        Singleton<IngameDataStorage>.Instance.CollectGoal(code, isDisplayUpdateRightNow);
    }
    
    
    public virtual void OnSyncDamageBySpecialBlock(string attackerCode = "")
    {
        
    }
    
    protected virtual void PlayBreakEffect()
    {
        
    }
    
    public void ChangeState(BLOCK_STATE state)
    {
        currentState = state;
    }

    public void ChangeDropState(BLOCK_DROP_STATE state)
    {
        if (dropModule != null)
        {
            dropModule.currentDropState = state;    
        }

    }

    /// <summary>
    /// Flies a fresh pooled copy of this block to the goal icon, so the original can be destroyed
    /// at once. The copy starts at the slot, offset by a random -1..1.5 in x and -1..-0.5 in y.
    /// Flight time is a tenth of the distance, so 8 units takes 0.8 s. While flying, the copy is
    /// registered with DropController as a collecting effect.
    /// </summary>
    protected virtual void MoveToGoalIcon()
    {
        Block moveBlock = Singleton<BlockFactory>.Instance.GetBlock(code);
        moveBlock.transform.SetParent(_connectedSlot.transform);
        moveBlock.transform.localPosition = Vector2.zero;
        moveBlock.ChangeLayer(GameDefine.BLOCK_COLLECT_MOVE_LAYER, 0);

        Vector3 target_org = moveBlock.transform.position;
        target_org.x += Random.Range(-1.0f, 1.5f);
        target_org.y += Random.Range(-1.0f, -0.5f);

        // Throws if goalItemPos has no entry for this code, so only goal blocks should reach here.
        Vector2 targetPos = UIIngameTopGoalItem.goalItemPos[code];
        float duration = Vector2.Distance(target_org, targetPos) * 0.1f;

        Vector3 orgScale = moveBlock.transform.localScale;
       
        // Captured before the tween so the completion callback does not depend on this block's
        // specData, which may change once the block is pooled.
        string goalCode = specData.goal_code;
        
        Vector3[] path =
            {
                target_org,
                targetPos
            };
        
        moveBlock.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.Linear).OnComplete(() =>
        {
            GoalCollectingData data;
            data.code = goalCode;
            // A -1 count tells the goal display to go down by one.
            data.decreaseCount = -1;
            Singleton<BlockFactory>.Instance.ReturnBlock(moveBlock);

            Singleton<DropController>.Instance.RemoveCollectingEffect(moveBlock.gameObject);
            SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, data);
        });
        
       
        float scale = getGoalMoveScale();
        float max_scale = GameDefine.COLLECTING_MAX_SCALE;

        // Grows the copy to the maximum scale during 70% of the flight and shrinks it to the goal
        // scale during the last 30%. The original scale is then restored because the copy goes
        // back to the pool.
        Sequence scaleSequence = DOTween.Sequence();
        scaleSequence.Append(moveBlock.transform.DOScale(new Vector3(max_scale,max_scale,1), duration * 0.7f));
        scaleSequence.Append(moveBlock.transform.DOScale(new Vector3(scale, scale, 1), duration * 0.3f)).OnComplete(() =>
        {
            moveBlock.transform.localScale = orgScale;
          
        });
        
    
        
        Singleton<DropController>.Instance.AddCollectingEffect(moveBlock.gameObject);
    }

    /// <summary>
    /// Goal-flight scale by number of goals: 1 or 2 goals give 0.8, 3 give 0.7, 4 give 0.6, and any
    /// other count, including 0 or 5 and more, gives 1.0.
    /// </summary>
    protected float getGoalMoveScale()
    {
        int count = Singleton<IngameDataStorage>.Instance.goalBlocks.Count;
        switch (count)
        {
            case 1:
                return 0.8f;
            case 2:
                return 0.8f;
            case 3:
                return 0.7f;
            case 4:
                return 0.6f;
            default:
                return 1.0f;
        }
    }
    
    public void DisConnectSlot()
    {
        _connectedSlot = null;
    }

    /// <summary>
    /// Resets everything a reused block might carry over: state, drop state, sorting layer "Block"
    /// order 0, and unit scale. It also has the slot drop its block, calls the drop module's own
    /// reset, and sets col and row to -1.
    /// </summary>
    public virtual void OnReturnToPool()
    {
        ChangeState( BLOCK_STATE.IDLE);
        ChangeDropState(BLOCK_DROP_STATE.IDLE);
        ChangeLayer("Block", 0 );

        IsReturnedPool = true;
        
        transform.localScale = new Vector3(1f, 1f, 1f);
        
        if (_connectedSlot != null)
        {
            _connectedSlot.disconnectBlock();
        }

        if (dropModule != null)
        {
            dropModule.OnReturnToPool();    
        }

        col = -1;
        row = -1;
    }
    /// <summary>
    /// Pausing is unconditional, whereas DropReStart only moves PAUSE back to DROP, so it cannot
    /// start a drop on an idle block.
    /// </summary>
    public void DropPause()
    {
        if (dropModule != null)
        {
            dropModule.currentDropState = BLOCK_DROP_STATE.PAUSE;    
        }
    }
    
    public void DropReStart()
    {
        if (dropModule != null)
        {
            if (dropModule.currentDropState == BLOCK_DROP_STATE.PAUSE)
                dropModule.currentDropState = BLOCK_DROP_STATE.DROP;    
        }

    }

    /// <summary>
    /// The slot releases the block before the block goes back to the factory.
    /// </summary>
    protected virtual void OnDamageComplete()
    {
        if (_connectedSlot != null)
        {
            _connectedSlot.disconnectBlock();
        }
        Singleton<BlockFactory>.Instance.ReturnBlock(this);
    }
}
