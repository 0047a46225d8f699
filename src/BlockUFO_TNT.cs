/*
 * A UFO combined with TNT that turns every eligible block of its colour into a TNT and then sets
 * them all off. Attack collects the targets and starts a vibrating effect and loop sound on its
 * own tile. It also holds a drop lock and sends a line effect to each target, one every 0.05 s. A
 * TNT replaces each target as its line arrives. After the last line finishes plus 0.5 s, the lines
 * are cleared and the uncovered TNTs go off 0.1 s apart. The closing "Block_Wc" animation follows
 * later, and when it ends the UFO leaves its tile and releases the drop lock. With no targets, the
 * UFO skips straight to that closing animation.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class BlockUFO_TNT : BlockUFOMix
{
    /// <summary>
    /// Filled once by CollectTargets and read by CreateLineEffects to count how many lines must
    /// finish.
    /// </summary>
    private List<Block> _targetBlocks = new List<Block>();
    /// <summary>
    /// Holds only the TNTs that ended up without a cover; these are the ones RunTNTs sets off.
    /// </summary>
    private List<BlockTNT> _tnts = new List<BlockTNT>();
    private List<GameObject> _lineEffects = new List<GameObject>();
    private List<GameObject> _lineArriveEffects = new List<GameObject>();
    private Effector _ufoEffect;
    private BlockFactory _blockFactory;
    private Effector _vibrateEffect;

    public override void Run()
    {
        Attack();
    }

    protected override void Attack()
    {
        _blockFactory = Singleton<BlockFactory>.Instance;
        ChangeState(BLOCK_STATE.ON_ATTACK);
        CollectTargets();
        CreateVibrateEffect();
        CreateLineEffects();
        // Released in PlayBoomEffect's completion callback, so every path through Attack ends by
        // reaching PlayBoomEffect.
        Singleton<DropController>.Instance.AddDropLockCount();

        if(_targetBlocks.Count == 0)
        {
            PlayBoomEffect();
        }
    }

    private void CollectTargets()
    {
        MapDataManager manager = Singleton<MapDataManager>.Instance;
        int start_col = GameDefine.CURRENT_MIN_COL;
        int end_col = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;
        // Same scan as the general UFO: highest row down to lowest, columns CURRENT_MIN_COL
        // through CURRENT_MIN_COL + CURRENT_MAX_COL inclusive.
        for(int i=GameDefine.CURRENT_MAX_ROW; i>=GameDefine.CURRENT_MIN_ROW; i--)
        {
            for (int j = start_col; j <= end_col; j++)
            {
                TileSlot targetSlot = manager.getTileSlot(j, i);
                if (IsTarget(targetSlot))
                {
                    _targetBlocks.Add(targetSlot.getBlock());
                }
            }
        }
    }

    private void CreateVibrateEffect()
    {
        TileSlot tile = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
        Transform effectTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_W");
        GameObjectUtil.SetParentWithZeroPos(effectTransform, tile.transform);
        Effector effector = effectTransform.GetComponent<Effector>();
        // "Block_Wa" is played one Update frame after the effect is placed, not in the same frame.
        Observable.TimerFrame(frameCount : 1, frameCountType : FrameCountType.Update).Subscribe(__ =>
        {
            effector.Play("Block_Wa");
        });

        _vibrateEffect = effector;
        // This loop sound keeps playing until PlayBoomEffect stops it.
        AudioController.Play("pm_sfx_in_wild_loop");
    }

    private void CreateLineEffects()
    {
        float startTime = 0;
        // The lines start 0.05 s apart, so with three targets they launch at 0, 0.05 and 0.10 s.
        float diffTime = .05f;
        // Shared by every completion timer through the closures; each finished line adds one.
        int currentLineCount = 0;
        foreach (var item in _targetBlocks)
        {
            var targetBlock = item;
            Observable.Timer(System.TimeSpan.FromSeconds(startTime)).Subscribe(_ =>
            {
                CreateTheLineEffect(targetBlock);
                // This count runs even when CreateTheLineEffect skips a target that has left the
                // board, so the total still reaches the number of targets.
                var lineCompleteTimer = Observable.Timer(System.TimeSpan.FromSeconds(GameDefine.WILD_LINE_EFFECT_DURATION)).Subscribe(__ =>
                {
                    currentLineCount++;
                    // Only the timer that brings the count up to the number of targets starts the
                    // finish. With three targets, that happens at 0.10 s plus the line duration,
                    // and the TNTs go off 0.5 s after that.
                    if (currentLineCount == _targetBlocks.Count)
                    {
                        Observable.Timer(System.TimeSpan.FromSeconds(.5f)).Subscribe(___ =>
                        {
                            RemoveAllLineEffect();
                            RemoveAllLineArriveEffect();
                            RunTNTs();
                            // PlayBoomEffect is started 0.1 s before the shoot effect's duration
                            // runs out.
                            Observable.Timer(System.TimeSpan.FromSeconds(GameDefine.WILD_SHOOT_EFFECT_DURATION - .1f)).Subscribe(____ =>
                            {
                                PlayBoomEffect();
                            });
                        });
                    }

                });
            }).AddTo(this);

            startTime += diffTime;
        }
    }

    private void CreateTheLineEffect(Block targetBlock)
    {
        // A column of -1 means the target has already left the board, so it gets no line and no
        // TNT.
        if(targetBlock.col > -1)
        {
            Transform lineEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WActionTail");
            Follower follower = lineEffect.GetComponent<Follower>();
            lineEffect.SetParent(_connectedSlot.transform);
            lineEffect.localPosition = Vector3.zero;
            // The tail flies from this UFO's slot to the target and arrives 0.05 s before the
            // count timer for that line fires.
            follower.SetTarget(
                _connectedSlot.transform,
                targetBlock.transform,
                GameDefine.WILD_LINE_EFFECT_DURATION - .05f,
                1,
                () =>
                {
                    // The TNT replaces the target only when the line arrives, and only if the
                    // target is still on the board. The arrive effect is then parented to the old
                    // block's transform.
                    if (targetBlock.col > -1)
                    {
                        CreatTheTNT(targetBlock);
                        CreateLineArriveEffect(targetBlock);
                    }
                }
                );
            // The line object stays in the list until RemoveAllLineEffect returns it to the pool.
            _lineEffects.Add(lineEffect.gameObject);
        }
        
    }

    private void CreateLineArriveEffect(Block targetBlock)
    {
        if(targetBlock.col != -1)
        {
            Transform arriveEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WActionBIlde");
            GameObjectUtil.SetParentWithZeroPos(arriveEffect, targetBlock.transform);
            Effector effector = arriveEffect.GetComponent<Effector>();
            // Built from the old block, which was checked before the swap, so a general target
            // gets no type letter.
            string trigger = GetArriveEffectTrigger(targetBlock);
            effector.Play(trigger);
            // Kept so that RemoveAllLineArriveEffect can hand them back to the pool in one pass.
            this._lineArriveEffects.Add(arriveEffect.gameObject);
        }
    }

    private void RemoveAllLineEffect()
    {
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

    private string GetArriveEffectTrigger(Block targetBlock)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("Block_WActionBIlde");
        // Adds "B" for a boomerang, "R0" for a column rocket, "R1" for any other rocket, "T" for a
        // TNT, and nothing for other blocks, then appends the matching code. A TNT with matching
        // code "r" gives "Block_WActionBIldeTr".
        if(targetBlock is BlockBoomerang)
        {
            builder.Append("B");
        }
        else if(targetBlock is BlockRocket)
        {
            if (((BlockRocket)targetBlock).GetDirection() == BLOCK_ROCKET_DIRECTION.COL)
            {
                builder.Append("R0");
            }
            else
            {
                builder.Append("R1");
            }
        }
        else if(targetBlock is BlockTNT)
        {
            builder.Append("T");
        }
        builder.Append(targetBlock.Matching_Code);
        return builder.ToString();
    }

    private void CreatTheTNT(Block block)
    {
        // Every target is replaced with a new TNT, even a target that is already a TNT.
        BlockTNT tnt = _blockFactory.GetBlock(GameDefine.TNT) as BlockTNT;
        TileSlot slot = block.getConnectedSlot();
        slot.ChangeBlockByWild(this, tnt);
        // The new TNT takes the UFO's matching code, so every TNT made here shares one colour.
        tnt.SetMatchingCode(_matching_code);
        if (this._connectedSlot.IsSplashTile)
        {
            slot.AddSplashTile();
        }

        // A TNT that ends up under a cover after the swap is not added to the list and is not set
        // off by RunTNTs.
        if (GameObjectUtil.ISNull(tnt.GetBlockCover()))
        {
            this._tnts.Add(tnt);
            // Paused from dropping and set to SUPER so the TNT stays in place until RunTNTs fires
            // it.
            tnt.DropPause();
            tnt.ChangeState(BLOCK_STATE.SUPER);
        }
    }

    private void RunTNTs()
    {
        float delay = .0f;
        // Each TNT fires 0.1 s after the one before, so four TNTs go off at 0, 0.1, 0.2 and 0.3 s.
        for (int j = 0; j < this._tnts.Count; j++)
        {
            BlockTNT tnt = _tnts[j];
            Observable.Timer(System.TimeSpan.FromSeconds(delay)).Subscribe(__ =>
            {
                tnt.OnAttackFromWild();
            }).AddTo(this);

            delay += .1f;
        }
    }

    private bool IsTarget(TileSlot slot)
    {
        Block targetBlock = slot.getBlock();
        if(GameObjectUtil.ISNotNull(targetBlock))
        {
            // Only blocks with exactly this UFO's matching code qualify. A TNT always counts. A
            // general block counts only if it has no cover, or if its cover's spec marks it as a
            // matching block. Any other block type is skipped.
            if (string.Compare(targetBlock.Matching_Code, this._matching_code) == 0)
            {
                if(targetBlock is BlockTNT)
                {
                    return true;
                }
                else if(targetBlock is GeneralBlock)
                {
                    BlockCover targetCover = targetBlock.GetBlockCover();
                    if(GameObjectUtil.ISNull(targetCover))
                    {
                        return true;
                    }
                    else if(targetCover.GetSpecData().ISMatchingBlock)
                    {
                        return true;
                    }
                }
                
            }
        }
        
        return false;
    }

    private void PlayBoomEffect()
    {
        // The listener is registered before "Block_Wc" is played so that the end of this closing
        // animation is caught.
        this._vibrateEffect.AddOnCompleteListener(() =>
        {
            this._vibrateEffect.RemoveListener();
            // The UFO leaves its tile before the effect goes back to the pool and the drop lock is
            // released.
            this.DestroyFromTile();
            Singleton<EffectFactory>.Instance.ReturnEffect(this._vibrateEffect.gameObject);
            Singleton<DropController>.Instance.DecreaseDropLockCount();
        });
        this._vibrateEffect.Play("Block_Wc");
        AudioController.Stop("pm_sfx_in_wild_loop");
        AudioController.Play("pm_sfx_in_wild_shoot");
    }

    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        // Clears the per-attack lists so a pooled UFO starts its next attack empty.
        _targetBlocks.Clear();
        this._lineEffects.Clear();
        this._tnts.Clear();
    }
}
