/*
 * Damages only the selected slot when the base timer reaches Attack.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;
using Random = UnityEngine.Random;

public class HardItemHammerController : HardItemController
{
	protected override void Attack()
	{
		_selectedSlot.OnDamgeByItem(this);
	}
}
