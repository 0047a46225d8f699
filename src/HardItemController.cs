/*
 * Base for board items that act on one tile slot. Use stores the slot and calls Run. By default,
 * Run spawns the effect on that slot and starts two timers: Attack at attack_start_time, and
 * effect removal plus UseSuccess at effect_end_time. Subclasses override Attack and may replace
 * PlayRunEffect. UseSuccess dispatches the success event and destroys this object.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using System;

public abstract class HardItemController : EventDispatcherGeneric<object>
{
	[SerializeField] public int iid;
	[SerializeField] public GameObject effectPrefab;
	[SerializeField] protected float attack_start_time;
	[SerializeField] protected float effect_end_time;
	public static string ITEM_USE_FAIL = "item_use_fail";
	public static string ITEM_USE_SUCCESS = "item_use_success";
	/// <summary>
	/// PlayRunEffect and Attack read this field, so Use must set it before Run.
	/// </summary>
	protected TileSlot _selectedSlot;


	public virtual void Use(TileSlot slot)
	{
		_selectedSlot = slot;
		Run();
	}

	public virtual void Cancel()
	{

	}

	protected virtual void Run()
	{
		PlayRunEffect();
	}

	protected virtual void PlayRunEffect()
	{
    	GameObject effect = Instantiate(effectPrefab);
        effect.transform.SetParentWithZeroPos(_selectedSlot.transform);

        Observable.Timer(TimeSpan.FromSeconds(effect_end_time)).Subscribe(_ => {
			Destroy(effect);
            UseSuccess();
        });          

        Observable.Timer(TimeSpan.FromSeconds(attack_start_time)).Subscribe(_ => {
			Attack();
        });        
	}

	protected virtual void Attack()
	{

	}

	/// <summary>
	/// Returns true only when the slot holds a block whose spec lists this item's iid. An empty
	/// slot gives false.
	/// </summary>
	protected bool CheckUseEnable(TileSlot slot)
	{
		Block block = slot.getBlock();
		if (block != null)
		{
			if (Array.IndexOf(block.GetSpecData().AttackEnableHardItemList, iid) > -1)
			{
				return true;
			}
		}
		return false;
	}

	public void UseFail()
	{
		DispatchEvent(ITEM_USE_FAIL);
	}

	public virtual void UseSuccess()
	{
		DispatchEvent((ITEM_USE_SUCCESS));
		Destroy(gameObject);
	}

	public virtual void UseSuccess(string type)
	{
		// Unlike the overload with no arguments, this one passes false as a second argument to
		// DispatchEvent.
		DispatchEvent(ITEM_USE_SUCCESS, false);
		Destroy(gameObject);
	}
}
