/*
 * Converts every rocket or plain block with this block's matching code into a rocket and sets them
 * off in sequence. Attack picks a random starting direction, locks dropping, scans the board into
 * _targetBlocks, starts a vibrate effect on this block's slot and sends one trail to each target,
 * 0.05 s apart. On arrival, each non-rocket target is replaced by a super-state rocket whose
 * direction alternates between column and row. Once every trail timer has elapsed, the trails are
 * cleared, uncovered rockets are damaged one by one, and the boom effect removes this block and
 * releases the drop lock. _randomFirstDirNum and _currentCreatedCount carry the alternation across
 * the asynchronous arrival callbacks.
 */
using UniRx;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class BlockUFO_Rocket : BlockUFOMix
{
	List<Block>				_targetBlocks = new List<Block>();
	/// <summary>
	/// Uncovered rockets, both newly created and already present, in creation order; RunRockets
	/// pauses and triggers exactly these.
	/// </summary>
	List<BlockRocket>		_rockets = new List<BlockRocket>();
	Effector 				_ufoEffect;
	List<GameObject>		_lineEffects = new List<GameObject> ();
	List<GameObject>		_lineArriveEffects = new List<GameObject> ();
	BlockFactory			_blockFactory;
	Effector _vibrateEffect;
	/// <summary>
	/// 0 or 1 per attack; decides whether odd or even creation counts get a column direction.
	/// </summary>
	int						_randomFirstDirNum = 0;
	/// <summary>
	/// Counts every CreateTheRocket call, including targets that were already rockets, so existing
	/// rockets also advance the alternation.
	/// </summary>
	int						_currentCreatedCount = 0;

	public override void Run()
	{
		this.Attack();
	}

	protected override void Attack()
	{
		_blockFactory = Singleton<BlockFactory>.Instance;
		// Range with int arguments excludes its upper bound, so the value is 0 or 1.
		_randomFirstDirNum = UnityEngine.Random.Range( 0, 2 );

		this.ChangeState( BLOCK_STATE.ON_ATTACK );

		this.CollectTargets();
		this.CreateVibrateEffect();
		this.CreateLineEffects();

		// The drop lock is released only by PlayBoomEffect's listener; with no targets no trail
		// timer fires, so the boom plays immediately.
		Singleton<DropController>.Instance.AddDropLockCount();
		if ( _targetBlocks.Count == 0 )
		{
			this.PlayBoomEffect();
		}
	}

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
	/// The vibrate effect and looping sound last until PlayBoomEffect; the animation starts one
	/// frame after parenting.
	/// </summary>
	void CreateVibrateEffect()
	{		
		TileSlot connetedSlot = Singleton<MapDataManager>.Instance.getTileSlot( col, row );
		Transform effectTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_W");
		GameObjectUtil.SetParentWithZeroPos( effectTransform, connetedSlot.transform );
		Effector effector = effectTransform.GetComponent<Effector>();
		Observable.TimerFrame(1).Subscribe(_ => {
			effector.Play("Block_Wa");
		});
		_vibrateEffect = effector;
		AudioController.Play( "pm_sfx_in_wild_loop" );
	}

	/// <summary>
	/// Trails start 0.05 s apart, and each has its own WILD_LINE_EFFECT_DURATION timer; the shared
	/// counter counts those timers rather than arrivals, and the final stage begins 0.5 s after the
	/// counter reaches _targetBlocks.Count.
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
	                ++currentLineCount;
	                if ( currentLineCount == _targetBlocks.Count )
	                {
	                    Observable.Timer(TimeSpan.FromSeconds(0.5))
	                    .Subscribe ( ___ => {
	                        // remove all line effect
	                        this.RemoveAllLineEffect();
							this.RemoveAllLineArriveEffect();
	                        this.RunRockets();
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

	void CreateTheLineEffect( Block targetBlock )
	{
        // A trail is drawn only to a target still on the board, and the rocket is created only if
        // the target is still there when the Follower reports arrival.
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
									if ( targetBlock.col > -1 )
									{
										this.CreateTheRocket( targetBlock );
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

	/// <summary>
	/// For a target that was already a rocket, R0 or R1 reflects that rocket's own direction; a ROW
	/// rocket with Matching_Code "X" gives "Block_WActionBIldeR1X".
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

		triggerBuilder.Append( targetBlock.Matching_Code );

		return triggerBuilder.ToString();
	}

	/// <summary>
	/// Rockets and general blocks with the same matching code qualify; only general blocks get the
	/// cover check, so a covered rocket is still a target, though CreateTheRocket keeps it out of
	/// _rockets.
	/// </summary>
	bool IsTarget( TileSlot slot )
	{
		Block block = slot.getBlock();
		if ( GameObjectUtil.ISNotNull( block ))
		{
			bool sameCode = string.Compare( block.Matching_Code, _matching_code ) == 0;

			bool target = block as BlockRocket != null && sameCode;
			if ( !target )
			{
				target = ( block as GeneralBlock != null )
						&& sameCode;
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
	/// With firstNum 1, counts 1, 2, 3 give COL, ROW, COL; with firstNum 0, they give ROW, COL,
	/// ROW.
	/// </summary>
	BLOCK_ROCKET_DIRECTION GetDirection( int count, int firstNum )
	{
		if ( count % 2 == firstNum )
		{
			return BLOCK_ROCKET_DIRECTION.COL;
		}
		return BLOCK_ROCKET_DIRECTION.ROW;
	}

	/// <summary>
	/// Existing rockets are reused with their own direction; other targets are swapped for a new
	/// rocket from BlockFactory, given the alternating direction, this block's matching code, an
	/// icon update and the SUPER state.
	/// </summary>
	void CreateTheRocket( Block block )
	{
		_currentCreatedCount++;
		TileSlot slot = block.getConnectedSlot();
		BlockRocket blockRocket = null;

		if ( !(block is BlockRocket) )
		{
			BLOCK_ROCKET_DIRECTION dir = this.GetDirection( _currentCreatedCount, _randomFirstDirNum );
			blockRocket = _blockFactory.GetBlock( GameDefine.ROCKET ) as BlockRocket;

			slot.ChangeBlockByWild( this, blockRocket );
			blockRocket.SetDirection( dir );
			blockRocket.SetMatchingCode( _matching_code );
			blockRocket.SetIcon();
			blockRocket.ChangeState( BLOCK_STATE.SUPER );
		}
		else
		{
			blockRocket = block as BlockRocket;
		}

		// A splash tile under this block spreads to every target's slot.
		if ( _connectedSlot.IsSplashTile )
		{
			slot.AddSplashTile();
		}

		// A rocket that still has a block cover is left on the board but never triggered.
		if ( GameObjectUtil.ISNull( blockRocket.GetBlockCover() ) )
		{
			_rockets.Add( blockRocket );
		}
	}

	/// <summary>
	/// Every rocket is paused with DropPause at once, then damaged 0.1 s apart in creation order; a
	/// rocket whose connected slot is null by its turn is skipped.
	/// </summary>
	void RunRockets()
	{
		float timer = 0.0f;

        for ( int i = 0; i < _rockets.Count; ++i )
        {
            var rocket = _rockets[i];
			rocket.DropPause();
            Observable.Timer(TimeSpan.FromSeconds(timer))
            .Subscribe( __ => {
                        if ( rocket.getConnectedSlot() != null )
                        {
                            rocket.OnDamageFromWild( this );
                        }
                    }
            ).AddTo(this);
            timer += 0.1f;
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
    /// The listener is registered before Block_Wc plays; on completion it removes this block,
    /// returns the vibrate effect and releases the drop lock from Attack.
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
	/// Also resets the direction seed and the creation counter, so a reused instance starts its
	/// next alternation from zero.
	/// </summary>
	public override void OnReturnToPool ()
	{
		base.OnReturnToPool ();

		_targetBlocks.Clear();
		_lineEffects.Clear();
		_rockets.Clear();
		_randomFirstDirNum = 0;
		_currentCreatedCount = 0;
	}
}
