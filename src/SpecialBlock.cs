/*
 * Base for special blocks that run an attack. Run and Attack move the block into the ON_ATTACK
 * state, and subclasses fill the empty hooks for creation, placement and ready effects.
 * AddOnComplete stores one completion callback, which DispatchOnComplete fires. Each shown
 * instance gets a float id, and the matching code is set from outside. A "BlockReady" effect can
 * be hung on the block and later returned to the pool by RemoveUfoReadyEffect.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SpecialBlock : Block {
	public static string CREATE_EFFECT_COMPLETE = "create_effect_complete";
	public static string RUN_COMPLETE = "run_complete";
	public bool UseCreateEffect = false;

	/// <summary>
	/// Only one listener is held: AddOnComplete replaces any earlier one, and DispatchOnComplete
	/// does nothing when none is set.
	/// </summary>
	protected Action<SpecialBlock> _OnRunComplete;
	protected string _matching_code;

	public float uniqueID = 0f;

	public virtual void Run()
    {
        currentState = BLOCK_STATE.ON_ATTACK;
    }

    public override void ShowFromPool() {
         base.ShowFromPool();
        // The id is the instance id plus the current time, so the same pooled object gets a
        // different value each time it is shown at a different time: id 50 at 10.5 seconds gives
        // 60.5.
        uniqueID = GetInstanceID() + Time.time;        
    }

	public virtual void Run (int col, int row) {
        currentState = BLOCK_STATE.ON_ATTACK;
    }

    
    public void ForceAttackWhenPlaceReady() {
		
	}

	public virtual void SetMatchingCode(string code) {
		_matching_code = code;
	}

	public virtual void PlayCreateEffect()
    {
        
    }

    public TileSlot GetCurrentConnectedSlot()
    {
        // The slot is looked up from the map by the current col and row, not taken from the cached
        // _connectedSlot.
        return MapDataManager.Instance.getTileSlot(col, row);
    }

	public override string Matching_Code {
		get {
			return _matching_code;
		}
	}




    public virtual void PlayPlaceReadyEffect()
    {
        
    }

    //added for start item boom
    public virtual void PlaceOnBoardByStartItem()
    {
        
    }

    public virtual void PlaceOnBoard()
    {
        gameObject.SetActive(true);
    }

    protected virtual void PlaceEffectComplete()
    {
        gameObject.SetActive(true);

        var connectedSlot = MapDataManager.Instance.getTileSlot(col, row);

        ShowIcon();

        // The slot is hit with this block as the source before the block is added to it, and the
        // combo check runs last.
        connectedSlot.OnDamageBy(this);
        connectedSlot.AddBlock(this);
        connectedSlot.ComboCheck();
    }

    public virtual void OnCreateAttack()
    {
        
    }

    Transform _ufoReadyEffect = null;
    public void AddUFOReadyEffect()
    {
        var effect = EffectFactory.Instance.GetEffectByName("FX_Block");
        effect.SetParent(this.transform);
        effect.localPosition = new Vector2(0, 0);
        effect.GetComponent<Effector>().Play("BlockReady");

        // The effect's own "Block" sprite is turned off, so only the ready animation shows over
        // this block's icon.
        effect.Find("Block").GetComponent<SpriteRenderer>().enabled = false;
        _ufoReadyEffect = effect;        
    }

    public void RemoveUfoReadyEffect()
    {
        // The null check and the reset make repeated removal harmless.
        if (_ufoReadyEffect != null) {
            EffectFactory.Instance.ReturnEffect(_ufoReadyEffect.gameObject);    	
            _ufoReadyEffect = null;
        }
    }

    public override void OnDamageBy (Block block) {
		// A boomerang hitting this block gets its WasBooTargeted flag cleared.
		if (block as BlockBoomerang != null) {
			block.WasBooTargeted = false;
		}
    }

    public override void OnDamageByItem(HardItemController controller) {

		// Item damage reaches the cover only while the block is connected and idle.
		if (_connectedSlot == null || currentState != BLOCK_STATE.IDLE)
			return;
		
		Block cover = _connectedSlot.GetCover();
		if (cover != null)
			cover.OnDamageBy (this);
	}

	protected virtual void Attack() {
		ChangeState (BLOCK_STATE.ON_ATTACK);
	}

	protected virtual void Attack(int col, int row) {
		Attack ();
	}

    public override void OnCompleteSpecialBlocksEffect()
    {
        HideIcon();
    }

    public override void OnDestroyBySpecialBlock()
    {
        // An unconnected block is neither disconnected nor returned to the factory.
        if (_connectedSlot != null) {
            _connectedSlot.disconnectBlock();
            BlockFactory.Instance.ReturnBlock (this);
        }
    }

    public override void SetData(BlockSpec specData) {
		this.specData = specData;
		this.viewCode = specData.code;

        // The SpriteRenderer is cached here, when the data is set, so the icon is available once
        // SetData has run.
        _icon = GetComponent<SpriteRenderer>();
    }
    
    public virtual void DispatchOnComplete() {
		if (_OnRunComplete != null)
			_OnRunComplete (this);
	}

	public void AddOnComplete (Action<SpecialBlock> onComplete) {
		_OnRunComplete = onComplete;
	}

	public void RemoveOnComplete() {
		_OnRunComplete = null;
	}
}
