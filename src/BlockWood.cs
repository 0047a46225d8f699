/*
 * A board obstacle with one hit point by default, which IHPBlock can raise, drawn as the default
 * wood code plus hp. Every damage source calls Damage, which first lets a cover on top take the
 * hit. A rope cover blocks it outright, and any cover that reacts to nearby matches is damaged
 * instead. Otherwise hp drops: at zero the wood plays its break effect, counts an active goal and
 * is destroyed from its slot. Above zero it plays the hit effect and redraws. The wood sound plays
 * on every call, even when a cover took the hit.
 */
using System.Text;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class BlockWood : BlockObstacle, IMatchingAroundObs, IHPBlock {
	private int hp = 1;

	private StringBuilder _iconNameBuilder = new StringBuilder ();

	public void SetHP(int hp) {
		this.hp = hp;
		SetIcon ("");
	}

	public int GetHP() {
		return hp;
	}

	public override void SetIcon(string spriteName)
    {
	    // At hp 3 the name is the default code + "3"; at hp 1 it is the bare default code.
	    _iconNameBuilder.Remove(0, _iconNameBuilder.Length);
	    _iconNameBuilder.Append(GameDefine.BLOCK_WOOD_DEFAULT_CODE);
	    if (hp != 1)
        {
		    _iconNameBuilder.Append(hp);
	    }
	    base.SetIcon(_iconNameBuilder.ToString());
    }

    public override void ShowFromPool()
    {
        // Pool state, activation, hp and icon are all reset here directly, without calling
        // base.ShowFromPool.
        IsReturnedPool = false;
	    gameObject.SetActive(true);
		hp = 1;
	    ShowIcon();
	}

	public void OnMatchingAround() {
		Damage ();
	}

	public override void OnDamageByItem(HardItemController controller) {
		OnDamageBy (null);
	}

	public override void OnDamageBy(Block block) {
		Damage ();
	}

	private void Damage() {
		// A true result means a cover took the hit and the wood's hp is unchanged.
		if (!CheckBlockCoverOnMatching ()) {
			hp--;
			if (hp <= 0) {
				// The break effect is parented to the slot, not the wood, so it keeps playing
				// after DestroyBlock.
				PlayDamageEffect ("FX_WoodB");
				Collecting ();
				_connectedSlot.DestroyBlock ();
			} else {
				PlayDamageEffect ("FX_WoodA");
				SetIcon (string.Empty);
			}
		}

        AudioController.Play("pm_sfx_ob_wood_block");
    }

    private void PlayDamageEffect (string effectName) {
		var effect = EffectFactory.Instance.GetEffectByName(effectName);
		effect.SetParentWithZeroPos(getConnectedSlot().transform);

		// The effect goes back to the pool after a fixed 0.9 seconds, whatever its own length.
		var animLength = 0.9f;
		UniRx.Observable.Timer(System.TimeSpan.FromSeconds(animLength)).Subscribe(__ =>
        {
            EffectFactory.Instance.ReturnEffect(effect.gameObject);
		});
	}

	private void Collecting () {

		if (IngameDataStorage.Instance.IsGoalBlock (specData.goal_code)) {
			CollectGoal (true);
		}
	}

	#region MoveToGoalIconData

	/// <summary>
	/// A fresh block of the goal code is placed on the slot and flown to the goal icon. The wood
	/// itself does not move.
	/// </summary>
	protected override void MoveToGoalIcon () {

		Block moveBlock = BlockFactory.Instance.GetBlock (specData.goal_code);
		moveBlock.transform.SetParent(this._connectedSlot.transform);
		moveBlock.transform.localPosition = Vector2.zero;

		moveBlock.ChangeLayer (GameDefine.BLOCK_COLLECT_MOVE_LAYER);

		var startPos = moveBlock.transform.position;
		// The start point is moved randomly: between -1 and 1.5 on x and between -1 and -0.5 on y.
		startPos.x += Random.Range(-1f, 1.5f);
		startPos.y += Random.Range(-1f, -0.5f);

		var targetPos = UIIngameTopGoalItem.goalItemPos[code];
		var time = Vector2.Distance(startPos, targetPos) * 0.1f;

		var origScale = moveBlock.transform.localScale;
		var targetCode = specData.goal_code;

		moveBlock.transform.DOPath(new Vector3[] { startPos, targetPos }, time, PathType.CatmullRom).OnComplete(()=> {
			var param = new GoalCollectingData();
			param.code = targetCode;
			param.decreaseCount = -1;

			BlockFactory.Instance.ReturnBlock (moveBlock);

		    DropController.Instance.RemoveCollectingEffect(moveBlock.gameObject);
			SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, param);

		}).SetEase(Ease.Linear);

		var targetScale = getGoalMoveScale ();
		var maxScale = GameDefine.COLLECTING_MAX_SCALE;

	    // The scale grows to COLLECTING_MAX_SCALE over the first 70% of the flight and shrinks to
	    // the goal scale over the last 30%. The original local scale is then restored because the
	    // block goes back to the factory for reuse.
	    var scaleSeq = DOTween.Sequence();
	    scaleSeq
	        .Append(moveBlock.transform.DOScale(new Vector3(maxScale, maxScale, 1f), time * 0.7f))
	        .Append(moveBlock.transform.DOScale(new Vector3(targetScale, targetScale, 1f), time * 0.3f))
	        .OnComplete(() => moveBlock.transform.localScale = origScale);
	    DropController.Instance.AddCollectingEffect(moveBlock.gameObject);
	}
	#endregion

	public override bool CheckBlockCoverOnMatching () {

		if (_blockCover != null) {			
			// The rope test comes first, so a rope blocks the hit without itself being damaged
			// through this path.
			if (_blockCover as BlockRope != null)
				return true;			

			if (_blockCover as IMatchingAroundObs != null) {
				(_blockCover as IMatchingAroundObs).OnMatchingAround();
				return true;
			}
		}
		return false;
	}
}
