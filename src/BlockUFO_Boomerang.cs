/*
 * Converts every boomerang or plain block with this block's matching code into a boomerang and
 * launches them in a staged sequence. Attack locks dropping, scans the board into _targetBlocks,
 * starts a looping vibrate effect on this block's slot and sends one trail to each target, 0.05 s
 * apart. When a trail arrives, the target is replaced by a super-state boomerang. Once every
 * trail's timer has elapsed, the trails are cleared, the uncovered boomerangs run one by one, and
 * a final boom effect removes this block and releases the drop lock. _vibrateEffect links the
 * start and end of the sequence, so CreateVibrateEffect must run before PlayBoomEffect.
 */
using UniRx;
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Text;

public class BlockUFO_Boomerang : BlockUFOMix
{
	/// <summary>
	/// Filled by CollectTargets in board scan order; its Count is the number of trail timers
	/// CreateLineEffects waits for before launching boomerangs.
	/// </summary>
	List<Block>				_targetBlocks = new List<Block>();
	/// <summary>
	/// Only boomerangs left without a block cover are added here, so only those are run by
	/// RunBoomerangs.
	/// </summary>
	List<BlockBoomerang>	_boomerangs = new List<BlockBoomerang>();
	Effector 				_ufoEffect;
	/// <summary>
	/// Trail and arrival effects are pooled objects from EffectFactory, kept in these lists so they
	/// can all be returned at once after the last trail timer.
	/// </summary>
	List<GameObject>		_lineEffects = new List<GameObject> ();
	List<GameObject>		_lineArriveEffects = new List<GameObject> ();
	BlockFactory			_blockFactory;
	/// <summary>
	/// Set by CreateVibrateEffect and reused by PlayBoomEffect, which plays its closing animation
	/// and returns it to the pool.
	/// </summary>
	Effector _vibrateEffect;

	public override void Run()
	{
		this.Attack();
	}

	protected override void Attack()
	{
		_blockFactory = Singleton<BlockFactory>.Instance;

		this.ChangeState( BLOCK_STATE.ON_ATTACK );

		// Targets are collected before the trails are created because CreateLineEffects iterates
		// _targetBlocks and compares its counter to the list's Count.
		this.CollectTargets();
		this.CreateVibrateEffect();
		this.CreateLineEffects();

		// The drop lock taken here is released only in PlayBoomEffect's completion listener; with
		// no targets no trail timer ever fires, so the boom is played at once to release it.
		Singleton<DropController>.Instance.AddDropLockCount();
		if ( _targetBlocks.Count == 0 )
		{
			this.PlayBoomEffect();
		}
	}

	void CreateVibrateEffect()
	{		
		TileSlot connetedSlot = Singleton<MapDataManager>.Instance.getTileSlot( col, row );
		Transform effectTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_W");
		GameObjectUtil.SetParentWithZeroPos( effectTransform, connetedSlot.transform );
		Effector effector = effectTransform.GetComponent<Effector>();
		// The vibrate animation starts one frame after the effect is parented to this block's
		// slot.
		Observable.TimerFrame(1).Subscribe(_ => {
			effector.Play("Block_Wa");
		});
		_vibrateEffect = effector;

		AudioController.Play( "pm_sfx_in_wild_loop" );
	}

	/// <summary>
	/// Each trail starts 0.05 s after the previous one and gets its own WILD_LINE_EFFECT_DURATION
	/// timer; with three targets and a duration D, trails start at 0, 0.05 and 0.10 s, the last
	/// timer fires at 0.10 + D, cleanup and launch follow 0.5 s later and the boom 6D after that.
	/// </summary>
	void CreateLineEffects()
	{
		float createTimer = 0.0f;
		float time = 0.05f;
		int currentLineCount = 0;

		foreach ( var target in _targetBlocks )
		{
			var targetBlock = target;
			Observable.Timer(TimeSpan.FromSeconds(createTimer))
			.Subscribe ( _ => {
				this.CreateTheLineEffect(targetBlock);
	            Observable.Timer(TimeSpan.FromSeconds(GameDefine.WILD_LINE_EFFECT_DURATION))
	            .Subscribe ( __ => {
	                // currentLineCount is shared by every closure and counts elapsed timers, not
	                // successful arrivals, so a target skipped by CreateTheLineEffect still counts
	                // toward the total.
	                ++currentLineCount;
	                if ( currentLineCount == _targetBlocks.Count )
	                {
	                    Observable.Timer(TimeSpan.FromSeconds(0.5))
	                    .Subscribe ( ___ => {
	                        this.RemoveAllLineEffect();
	                        this.RemoveAllLineArriveEffect();
	                        // Trails and arrival effects are returned before the boomerangs run;
	                        // the boom is then delayed by six trail durations.
	                        this.RunBoomerangs();
							// play boom
							Observable.Timer(TimeSpan.FromSeconds(GameDefine.WILD_LINE_EFFECT_DURATION * 6)).Subscribe ( ____ => {
								this.PlayBoomEffect();
							});
	                    });
	                }
	            });
			}).AddTo(this);

			createTimer += time;
		}
	}

	/// <summary>
	/// Draws a trail from this block's slot to the target only while the target is on the board
	/// (col &gt; -1); the Follower's duration is 0.05 s shorter than the per-trail timer started
	/// alongside it in CreateLineEffects.
	/// </summary>
	void CreateTheLineEffect( Block targetBlock )
	{
        if ( targetBlock.col > -1 )
		{
            Transform lineEffect = Singleton<EffectFactory>.Instance.GetEffectByName( "FX_Block_WActionTail" );
            Follower follower = lineEffect.GetComponent<Follower>();

            lineEffect.SetParent( _connectedSlot.transform );
            lineEffect.localPosition = Vector2.zero;
            follower.SetTarget( _connectedSlot.transform, 
                                targetBlock.transform, 
                                GameDefine.WILD_LINE_EFFECT_DURATION - 0.05f, 
                                1.0f, 
                                () => {
                                    // The target's col is checked again on arrival, and only a
                                    // target still on the board is converted and marked.
                                    if ( targetBlock.col > -1 )
                                    {
                                        this.CreatTheBoomerang( targetBlock );
                                        this.CreateLineArriveEffect( targetBlock );
                                    }
                                }
                            );
            _lineEffects.Add( lineEffect.gameObject );
		}
	}

	void CreateLineArriveEffect ( Block targetBlock )
	{
		if ( targetBlock.col != -1 )
		{
			Transform arriveEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WActionBIlde");
			GameObjectUtil.SetParentWithZeroPos( arriveEffect, targetBlock.transform );
			Effector effector = arriveEffect.GetComponent<Effector>();
			string trigger = GetArriveEffectTrigger( targetBlock );
			effector.Play( trigger );
			_lineArriveEffects.Add( arriveEffect.gameObject );
		}
	}

	void RemoveAllLineEffect()
	{
		foreach( GameObject effect in _lineEffects )
		{
			Singleton<EffectFactory>.Instance.ReturnEffect( effect );
		}

		_lineEffects.Clear();
	}

	void RemoveAllLineArriveEffect()
	{
		foreach( GameObject effect in _lineArriveEffects )
		{
			Singleton<EffectFactory>.Instance.ReturnEffect( effect );
		}

		_lineArriveEffects.Clear();
	}

	/// <summary>
	/// Builds the Effector trigger from the target's type and matching code: a boomerang adds B, a
	/// rocket R0 for COL or R1 otherwise, a TNT adds T, and any other block adds nothing.
	/// </summary>
	string GetArriveEffectTrigger( Block targetBlock )
	{
		StringBuilder triggerBuilder = new StringBuilder();
		triggerBuilder.Append("Block_WActionBIlde");

		if ( targetBlock is BlockBoomerang )
		{
			triggerBuilder.Append("B");
		}
		else if ( targetBlock is BlockRocket )
		{
			if ( ((BlockRocket)targetBlock).GetDirection() == BLOCK_ROCKET_DIRECTION.COL )
			{
				triggerBuilder.Append("R0");
			}
			else
			{
				triggerBuilder.Append("R1");
			}
		}
		else if ( targetBlock is BlockTNT )
		{
			triggerBuilder.Append("T");
		}

		// A column rocket with Matching_Code "X" gives "Block_WActionBIldeR0X"; a plain block with
		// "X" gives "Block_WActionBIldeX".
		triggerBuilder.Append( targetBlock.Matching_Code );

		return triggerBuilder.ToString();
	}

	/// <summary>
	/// Replaces the target on its slot with a new boomerang from BlockFactory that carries this
	/// block's matching code and the SUPER state.
	/// </summary>
	void CreatTheBoomerang( Block block )
	{
		BlockBoomerang newBoomerang = _blockFactory.GetBlock( GameDefine.BOOMERANG ) as BlockBoomerang;

		{
    		TileSlot connetedSlot = block.getConnectedSlot();
            bool isInBoard = MapDataManager.IsInBoard( connetedSlot.col, connetedSlot.row);

            if ( GameObjectUtil.ISNotNull(connetedSlot) )
            {
                newBoomerang.SetMatchingCode( _matching_code );
        		newBoomerang.ChangeState( BLOCK_STATE.SUPER );

                connetedSlot.ChangeBlockByWild( this, newBoomerang );

                // A splash tile under this block spreads to every converted target's slot.
                if ( _connectedSlot.IsSplashTile )
                {
                    connetedSlot.AddSplashTile();
                }

                // A boomerang that still has a block cover after the swap is placed on the board
                // but never launched.
                if ( GameObjectUtil.ISNull( newBoomerang.GetBlockCover() ) )
                {
                    _boomerangs.Add( newBoomerang );
                }
            }
		}
	}

	/// <summary>
	/// Launches boomerangs 0.1 s apart in creation order, so boomerang i runs at 0.1 × i seconds;
	/// one whose col is -1 by then is skipped, and AddTo ties each timer to this component.
	/// </summary>
	void RunBoomerangs()
	{
		float timer = 0.0f;

        for ( int i = 0; i < _boomerangs.Count; ++i )
        {
            var boomerang = _boomerangs[i];
            Observable.Timer(TimeSpan.FromSeconds(timer))
            .Subscribe( __ => {
                        if ( boomerang.col > -1 )
                        {
                            boomerang.Run();
                        }
                    }
            ).AddTo(this);
            timer += 0.1f;
        }
	}

	/// <summary>
	/// Scans rows from CURRENT_MAX_ROW down to CURRENT_MIN_ROW and, in each row, columns from
	/// CURRENT_MIN_COL to CURRENT_MIN_COL + CURRENT_MAX_COL inclusive, so trail order runs row by
	/// row from the highest row index, left to right.
	/// </summary>
	void CollectTargets()
	{
		List<TileSlot> maxTileSlot = new List<TileSlot>();

		MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;
		int minRow = GameDefine.CURRENT_MIN_ROW;
		int maxCol = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;
		for ( int i = GameDefine.CURRENT_MAX_ROW; i >= minRow; --i )
		{
			for ( int j = GameDefine.CURRENT_MIN_COL; j <= maxCol; ++j )
			{
				TileSlot targetSlot = mapDataManager.getTileSlot( j, i );
				if ( this.IsTarget( targetSlot ) )
				{
					_targetBlocks.Add( targetSlot.getBlock() );
				}
			}
		}
	}

    /// <summary>
    /// A block is a target when its matching code equals this block's and it is a BlockBoomerang or
    /// a GeneralBlock; an empty slot is never a target.
    /// </summary>
    bool IsTarget( TileSlot slot )
    {
        Block block = slot.getBlock();
		if ( GameObjectUtil.ISNotNull( block ))
		{
			bool sameCode = string.Compare( block.Matching_Code, _matching_code ) == 0;

			bool target = block as BlockBoomerang != null && sameCode;
			if ( !target )
			{
				target = ( block as GeneralBlock != null )
						&& sameCode;
                    // The cover check applies only in the general-block branch: a covered general
                    // block qualifies only if its cover's spec marks it as a matching block, while
                    // a covered boomerang qualifies regardless.
                    if ( target && !GameObjectUtil.ISNull( block.GetBlockCover() ) )
                    {
                        target = block.GetBlockCover().GetSpecData().ISMatchingBlock;
                    }
			}
			
			return target;
		}
		return false;
    }

    /// <summary>
    /// The completion listener is registered before Block_Wc plays; when that animation ends it
    /// removes this block from its tile, returns the vibrate effect and releases the drop lock
    /// taken in Attack.
    /// </summary>
    void PlayBoomEffect()
    {
		_vibrateEffect.AddOnCompleteListener(()=>{
			_vibrateEffect.RemoveListener();
			DestroyFromTile();
			Singleton<EffectFactory>.Instance.ReturnEffect(_vibrateEffect.gameObject);
			Singleton<DropController>.Instance.DecreaseDropLockCount();
		});
		_vibrateEffect.Play("Block_Wc");
		AudioController.Stop( "pm_sfx_in_wild_loop" );
		AudioController.Play( "pm_sfx_in_wild_shoot" );
    }

	/// <summary>
	/// Clears the per-attack lists, because CollectTargets and CreatTheBoomerang only append and a
	/// pooled instance is reused.
	/// </summary>
	public override void OnReturnToPool ()
	{
		base.OnReturnToPool ();

		_targetBlocks.Clear();
		_lineEffects.Clear();
		_boomerangs.Clear();
	}
}
