/*
 * Implements a special block that, once triggered, finds the board blocks whose slot matching code
 * equals its own and that pass IsMatchingBlock. It sends a staggered line effect from its tile to
 * each of them, then damages them all at once and ends with a boom effect. Run, OnCreateAttack and
 * ForceAttack all enter through Execute, which fills _targetBlocks; the delayed line-effect and
 * attack callbacks read that list later. The drop lock taken in Execute stays held until the
 * vibrate effect played in PlayBoomEffect completes. PlaceOnBoard and CheckIsThereFlamingo both
 * use the _placeEffect that PlayPlaceReadyEffect prepares.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

public class BlockUFO : SpecialBlock
{
    /// <summary>
    /// Pooled tail effects, one for each target whose column is above -1; RemoveAllLineEffect
    /// returns them together just before Attack.
    /// </summary>
    private List<GameObject> _lineEffects = new List<GameObject>();
    /// <summary>
    /// Arrival effects spawned as each tail reaches its target; they are returned together with the
    /// tails before Attack.
    /// </summary>
    private List<GameObject> _lineArriveEffects = new List<GameObject>();
    /// <summary>
    /// Filled by CollectTargets on each Execute, then read by the timer callbacks in
    /// CreateLineEffects and by Attack.
    /// </summary>
    private List<Block> _targetBlocks = new List<Block>();
    /// <summary>
    /// Created at the UFO tile by CreateVibrateEffect; PlayBoomEffect replays it with Block_Wc and
    /// returns it to the pool when it completes.
    /// </summary>
    private Effector _vibrateEffect;
    /// <summary>
    /// Prepared inactive by PlayPlaceReadyEffect, then either played and returned by PlaceOnBoard,
    /// played by PlayPlaceReadyEffectBySelf during the boom, or returned unplayed by
    /// CheckIsThereFlamingo.
    /// </summary>
    private Effector _placeEffect;
    /// <summary>
    /// Position captured in Execute so that tails created later by timers start from the tile where
    /// the attack began; stays -1 until the first Execute.
    /// </summary>
    private int _lastCol = -1;
    private int _lastRow = -1;
    /// <summary>
    /// True only on the Run path, where Attack also destroys the block on the UFO's own slot; reset
    /// on each reuse from the pool.
    /// </summary>
    private bool _isRun;
    /// <summary>
    /// Set when the place-ready effect is prepared and cleared when PlayPlaceReadyEffectBySelf
    /// plays it, so that path plays it at most once.
    /// </summary>
    private bool _hasPlaceEffect;

    public override void ShowFromPool()
    {
        _isRun = false;
        base.ShowFromPool();
    }

    public override void SetIcon(string spriteName)
    {
        // The requested sprite name is ignored, so the icon is always UFO.
        base.SetIcon("UFO");
    }

    private void MergeTween(Block feedBlock)
    {
        var toPos = this.transform.position - feedBlock.transform.position;

        this.transform
            .DOMove(toPos, 1f, true);

        feedBlock.transform
            .DOMove(toPos, 1f, true)
            .OnComplete(() => {
                Singleton<BlockFactory>.Instance.ReturnBlock(feedBlock);
            });
    }
    
    public override void SetData(BlockSpec specData)
    {
        base.SetData(specData);
    }

    public override void OnDamageBy(Block block)
    {
        CheckBlockCoverOnDamage(block);
    }
    
    public void ForceAttack()
    {
        // Locks the UFO's tile for half a second and takes a matching code from
        // BlockFactory.GetCode. The block goes back to the pool right after Execute while the
        // scheduled timers still run, so tails start from _lastCol and _lastRow rather than from
        // col and row.
        Singleton<MapDataManager>.Instance.getTileSlot(col,row).LockByTime(0.5f);
        
        SetMatchingCode(Singleton<BlockFactory>.Instance.GetCode());
        Execute();
        Singleton<BlockFactory>.Instance.ReturnBlock(this);
    }

    public override void Run()
    {
        // Set before Execute so that the later Attack also clears this block's own slot.
        _isRun = true;
        base.Run();
        Execute();
    }

    public override void OnCreateAttack()
    {
        Execute();
    }

    private void Execute()
    {
        _lastCol = col;
        _lastRow = row;
        ChangeState(BLOCK_STATE.ON_ATTACK);
        CollectTargets();
        CreateVibrateEffect();
        CreateLineEffects();
        // Balanced by DecreaseDropLockCount in the vibrate effect's completion listener, which is
        // registered in PlayBoomEffect.
        Singleton<DropController>.Instance.AddDropLockCount();
        // With no targets, CreateLineEffects schedules nothing and Attack never runs, so the boom
        // is played right away.
        if(_targetBlocks.Count == 0)
        {
            PlayBoomEffect();
        }
    }

    private void CreateLineEffects()
    {
        // Shared by every callback through the closure. Each finished tail adds one, and only the
        // callback that brings the count to the number of targets schedules the attack.
        var currentLineCount = 0;
        var waitSecond = 0.0f; 
        var interval = 0.05f;
        // Target i starts at i × 0.05 s. With 3 targets and a line duration D, the tails start at
        // 0, 0.05 and 0.10 and the count reaches 3 at 0.10 + D. The effects are then removed and
        // Attack runs at 0.60 + D, and the boom plays at 0.96 + D.
        foreach(var targetBlock in _targetBlocks)
        {
            Observable.Timer(TimeSpan.FromSeconds(waitSecond))
                .Subscribe(_ =>
                {
                    CreateTheLineEffect(targetBlock);
                    Observable.Timer(TimeSpan.FromSeconds(GameDefine.WILD_LINE_EFFECT_DURATION))
                        .Subscribe(__ =>
                        {
                            currentLineCount++;
                            if(currentLineCount == _targetBlocks.Count)
                            {
                                Observable.Timer(TimeSpan.FromSeconds(0.5f))
                                    .Subscribe(___ =>
                                    {
                                        RemoveAllLineEffect();
                                        RemoveAllLineArriveEffect();
                                        Attack();
                                        Observable.Timer(TimeSpan.FromSeconds(0.36f))
                                            .Subscribe(____ =>
                                            {
                                                PlayBoomEffect();
                                            });
                                        
                                    });
                            }
                        });
                }).AddTo(this);
            waitSecond += interval;
        }
    }

    protected override void Attack()
    {
        var map = Singleton<MapDataManager>.Instance;
        var tileSlot = map.getTileSlot(col, row);
        // Splash status comes from the UFO's own tile; when it is set, splash is added to every
        // target tile that gets damaged.
        var isSplash = map.IsSplashTile(tileSlot);
        foreach (var targetBlock in _targetBlocks)
        {
            // Targets that went back to the pool while the tails were in flight are skipped.
            if (targetBlock.IsReturnedPool)
            {
                continue;                
            }
            var target = targetBlock.getConnectedSlot();
            if (target != null)
            {
                target.OnDamageBy(this);
                if (isSplash)
                {
                    target.AddSplashTile();
                }
            }
        }

        // Only the Run path clears the UFO's own slot here, because ForceAttack returns the block
        // to the pool by itself.
        if (_isRun && getConnectedSlot() != null)
        {
            getConnectedSlot().DestroyBlock();
        }
    }
    
    public override void PlayPlaceReadyEffect()
    {
        _hasPlaceEffect = true;
        var effectName = "FX_Block_W";
        var obj = Singleton<EffectFactory>.Instance.GetEffectByName(effectName);
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        obj.SetParent(tileSlot.transform);
        obj.transform.localPosition = new Vector2(0,0);        
        obj.gameObject.SetActive(false);
        _placeEffect = obj.GetComponent<Effector>();        
    }

    private void PlayPlaceReadyEffectBySelf()
    {
        // Runs only if an effect was prepared and still exists. Clearing the flag first keeps this
        // to one play, with the trigger Block_Wc_ followed by the matching code.
        if (_hasPlaceEffect && GameObjectUtil.ISNotNull(_placeEffect))
        {
            _hasPlaceEffect = false;
            var trigger = "Block_Wc_" + Matching_Code;
            _placeEffect.gameObject.SetActive(true);
            _placeEffect.Play(trigger);
        }
    }

    public override void PlaceOnBoardByStartItem()
    {
        // Start-item placement uses its own fresh effect, which returns itself to the pool when
        // done. PlaceEffectComplete runs after a fixed 0.5 s, whatever the effect's length.
        var effectName = "FX_Block_W";
        var obj = Singleton<EffectFactory>.Instance.GetEffectByName(effectName);
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        var effector = obj.GetComponent<Effector>();
        var trigger = "Block_W_" + Matching_Code + 'b';
        obj.SetParent(tileSlot.transform);
        obj.transform.localPosition = new Vector2(0,0);
        effector.AddOnCompleteListener(() => {
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effector.gameObject);
        });
        
        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => { 
                PlaceEffectComplete();
            });
        
        effector.Play(trigger);
        
    }
    
    public override void PlaceOnBoard()
    {
        // A flamingo already on this tile turns placement into ForceAttack, skipping the effect
        // and drop lock below.
        if (CheckIsThereFlamingo()) return;        
        // Released only when the place effect completes, while PlaceEffectComplete fires earlier,
        // after 0.2 s.
        Singleton<DropController>.Instance.AddDropLockCount();

        var trigger = "Block_W_" + Matching_Code + 'b';
        // _placeEffect must already be set by PlayPlaceReadyEffect; on completion it is returned
        // to the pool and the field is cleared.
        _placeEffect.AddOnCompleteListener(() => {
            _placeEffect.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(_placeEffect.gameObject);
            _placeEffect = null;

            Singleton<DropController>.Instance.DecreaseDropLockCount();
        });

        Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ => {
                PlaceEffectComplete();
            });

        _placeEffect.Play(trigger);
    }

    protected bool CheckIsThereFlamingo()
    {
        var block = Singleton<MapDataManager>.Instance.getTileSlot(col, row).getBlock();
        if(block is BlockFlamingo)
        {
            // Relies on the prepared _placeEffect too, which goes back to the pool unplayed.
            Singleton<EffectFactory>.Instance.ReturnEffect(_placeEffect.gameObject);
            _placeEffect = null;
            ForceAttack();
            return true;
        }
        return false;
    }

    private void CreateVibrateEffect()
    {
        var tileSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        var obj = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_W");
        obj.SetParentWithZeroPos(tileSlot.transform);
        var effector = obj.GetComponent<Effector>();
        
        // Block_Wa is played one frame after the effect is taken and parented, not in the same
        // frame.
        Observable.TimerFrame(1).Subscribe(_ =>
        {
            effector.Play("Block_Wa");
        });
        
        _vibrateEffect = effector;

        // The loop sound keeps running until PlayBoomEffect stops it.
        AudioController.Play("pm_sfx_in_wild_loop");
    }

    private void CreateTheLineEffect(Block targetBlock)
    {
        // Targets with column -1 or below get no tail, yet they still count toward the total in
        // CreateLineEffects, because the counting timer is scheduled either way.
        if(targetBlock.col > -1)
        {
            var obj = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WActionTail");
            var follower = obj.GetComponent<Follower>();
            var startSlot = Singleton<MapDataManager>.Instance.getTileSlot(_lastCol, _lastRow);
            if (GameObjectUtil.ISNull(startSlot))
            {
                // The log message says this must not be null. Execution still goes on and uses startSlot
                // below.
                Debug.Log("null 이면 안됨");
            }
            obj.SetParent(startSlot.transform);
            obj.localPosition = Vector2.zero;
            // The tail is given 0.05 s less than the counting timer in CreateLineEffects; its
            // arrival callback spawns the arrive effect on the target.
            follower.SetTarget(startSlot.transform, targetBlock.transform, GameDefine.WILD_LINE_EFFECT_DURATION - 0.05f,1.0f, () => {
                CreateLineArriveEffect(targetBlock);    
            });
            _lineEffects.Add(obj.gameObject);
        }
    }

    private void CreateLineArriveEffect(Block targetBlock)
    {
        if(targetBlock.col != -1)
        {
            var obj = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WActionBIlde");
            GameObjectUtil.SetParentWithZeroPos(obj, targetBlock.transform);
            var effector = obj.GetComponent<Effector>();
            var trigger = GetArriveEffectTrigger(targetBlock);            
            effector.Play(trigger);
            _lineArriveEffects.Add(obj.gameObject);
        }
    }

    /// <summary>
    /// Name is the base plus a type suffix plus the matching code. A boomerang adds B; a rocket
    /// adds R0 when its direction converts to 0 and R1 otherwise; a TNT adds T; other blocks add
    /// nothing. For example, a rocket with direction 0 and code C gives Block_WActionBIldeR0C.
    /// </summary>
    private string GetArriveEffectTrigger(Block targetBlock)
    {
        var sb = new StringBuilder();
        sb.Append("Block_WActionBIlde");
        if (targetBlock is BlockBoomerang)
        {
            sb.Append("B");
        }
        else if (targetBlock is BlockRocket)
        {
            var dir = (targetBlock as BlockRocket).GetDirection();
            if((int)dir == 0)
            {
                sb.Append("R0");
            }
            else
            {
               sb.Append("R1");
            }
        }
        else if (targetBlock is BlockTNT)
        {
            sb.Append("T");
        } 
        sb.Append(targetBlock.Matching_Code);
        return sb.ToString();
    }

    private void PlayBoomEffect()
    {
        PlayPlaceReadyEffectBySelf();
        
        // Returning the vibrate effect also releases the drop lock taken in Execute.
        _vibrateEffect.AddOnCompleteListener(() => {
            _vibrateEffect.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(_vibrateEffect.gameObject);

            Singleton<DropController>.Instance.DecreaseDropLockCount();
        });       
        _vibrateEffect.Play("Block_Wc");

        AudioController.Stop("pm_sfx_in_wild_loop");
        AudioController.Play("pm_sfx_in_wild_shoot");
    }

    private void RemoveAllLineEffect()
    {
        // Each effect goes back to the pool and the list is cleared, so the next Execute starts
        // empty.
        foreach(var line in _lineEffects)
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(line);
        }
        _lineEffects.Clear();
    }

    private void RemoveAllLineArriveEffect()
    {
        foreach(var line in _lineArriveEffects)
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(line);
        }
        _lineArriveEffects.Clear();
    }

    private void ShakeBoard()
    {
        Singleton<BlockBoard>.Instance.boardShaker.Shake(ShakeType.UFO);
    }

    private void CollectTargets()
    {
        _targetBlocks.Clear();
        var map = Singleton<MapDataManager>.Instance;
        var maxCol = GameDefine.CURRENT_MAX_COL + GameDefine.MAX_COL;
        var minRow = GameDefine.CURRENT_MAX_ROW - GameDefine.MAX_ROW;
        // Rows are scanned from the top downward over MAX_ROW rows, left to right within each row;
        // this order sets which tail starts first. With CURRENT_MAX_ROW 8 and MAX_ROW 9, rows 8
        // down to 0 are visited.
        for (int row = GameDefine.CURRENT_MAX_ROW; row > minRow; row--)
        {
            for (var col = GameDefine.CURRENT_MIN_COL; col < maxCol; col++)
            {
                var slot = map.getTileSlot(col, row);
                if (IsTarget(slot))
                {
                    _targetBlocks.Add(slot.getBlock());
                }
            }
        }
    }
    private bool IsTarget(TileSlot slot)
    {
        // Null, empty or code-less slots are rejected first, so the later checks can safely read
        // the code and the block.
        if(GameObjectUtil.ISNull(slot) || slot.IsEmpty() || string.IsNullOrEmpty(slot.Matching_code))
        {
            return false;
        }
        if(!slot.Matching_code.Equals(_matching_code))
        {
            return false;
        }
        if(!slot.getBlock().IsMatchingBlock)
        {
            return false;
        }
        return true;
    }

    public override void DispatchOnComplete()
    {
        // The run-complete callback is optional, and the COMPLETE event is dispatched either way.
        if (_OnRunComplete != null) {
            _OnRunComplete(this);
        }
        DispatchEvent(EventDispatcher.COMPLETE);
    }
    
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
    }
}
