/*
 * A cover tile with hit points. Each hit plays an ice effect and lowers hp; at zero the cover
 * leaves its slot and asks the area's goal tile to check whether every cover is gone.
 */
using System;
using UnityEngine;
using UniRx;

public class TileHideCover : Tile
{
	private int _hp = 1;

	public int hp
	{
		get
		{
			return _hp;
		}
	}

	public override void OnFromPool()
	{
		base.OnFromPool();
		_hp = 1;

	}
	public override void SetOriginalCode(string code)
	{
		base.SetOriginalCode(code);
		// hp is the third character of the code read as a digit, so a '3' there gives 3.
		_hp = int.Parse(code[2].ToString());
		SetIcon(this.code);
	}

	public override void SetIcon(string code)
	{
		// Sprite name is the code followed by the current hp, so the icon changes as hp drops.
		this.GetComponent<SpriteRenderer>().sprite = _atlas.GetSprite(code + _hp);
	}

	public override void OnDamage(Block block)
	{
		_hp--;
		// Runs before the zero check because it parents the effect to _connectedSlot, which is
		// cleared below.
		PlayBreakEffect();
		if (_hp == 0)
		{
			Singleton<TileFactory>.Instance.ReturnTile(this);
			_connectedSlot.DisConnectedTileCover();
			DisConnectedSlot();
			NotifyBreakCover();
			return;
		}
		SetIcon(this.code);
	}

	private void PlayBreakEffect()
	{
        var effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_IceTile");
        GameObjectUtil.SetParentWithZeroPos(effect.transform, _connectedSlot.transform);
        Observable.Timer(TimeSpan.FromSeconds(0.8f))
            .Subscribe(_ =>{
                Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
            });
	}

	private void NotifyBreakCover()
	{
		// col and row still hold the last position after DisConnectedSlot, so the goal lookup
		// works.
		var tileModeGoal = Singleton<MapDataManager>.Instance.getTileSlot(this.col, this.row).GetTileModeGoalTile();
		if(tileModeGoal != null)
		{
			tileModeGoal.CheckAllCoverBroken();
		}
	}
}
