using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UniRx;
using System;
using Random = UnityEngine.Random;

public class HardItemBombController : HardItemController
{
	protected override void Attack()
	{
        if(this._selectedSlot.IsSplashTile)
			_selectedSlot.AddSplashTile();
        MapDataManager mapData = MapDataManager.Instance;
		
        List<TileSlot> targetTileSlots = new List<TileSlot>();
        // The bomb damages every neighbour of the 8 neighbours, the 5x5 area around the selected
        // slot with the slot itself, each once.
        List<TileSlot> cushionTargetTileSlots = mapData.getAround8TileSlot(_selectedSlot);
        for (int i = 0; i < cushionTargetTileSlots.Count; i++) 
        {
            var slot = cushionTargetTileSlots[i];
            var otherSlots = mapData.getAround8TileSlot(slot);

            for (int j = 0; j < otherSlots.Count; j++)
            {
                slot = otherSlots[j];
                // AddUnique keeps overlapping neighbourhoods from damaging one slot more than once.
                targetTileSlots.AddUnique(slot);
            }
        }

        for (int i = 0; i < targetTileSlots.Count; i++) 
        {
            var slot = targetTileSlots[i];

            slot.LockByTime(GameDefine.TNT_LOCK_TIME);
            if(this._selectedSlot.IsSplashTile)
                slot.AddSplashTile();
            slot.OnDamgeByItem(this);
        }
	}
}
