/*
 * Sweeps the selected slot's column from the highest row index down to 0, damaging one slot every
 * 0.1 s, after placing an effect at the column's end. PlayRunEffect starts two independent timers:
 * one runs Attack at attack_start_time, and the other removes the effect and calls UseSuccess
 * after a fixed 1.633 s. Attack chooses the default or the splash sweep from IngameDataStorage's
 * splash flag.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using System;
using Random = UnityEngine.Random;

public class HardItemRowRemoverController : HardItemController
{
	protected override void PlayRunEffect()
	{
        GameObject effect = Instantiate(effectPrefab);
        effect.transform.SetParent(_selectedSlot.transform.parent);

        // The position is copied from the top-row slot of the selected column, then y is forced to
        // 3.5, so only x and z follow the column.
        Vector3 localPosition = MapDataManager.Instance.getTileSlot(_selectedSlot.col, GameDefine.CURRENT_MAX_ROW).transform.localPosition;
        localPosition.y = 3.5f;
        effect.transform.localPosition = localPosition;       
        
        Observable.Timer(TimeSpan.FromSeconds(1.633f)).Subscribe(_ => {
			Destroy(effect);
            UseSuccess();
        });          

        Observable.Timer(TimeSpan.FromSeconds(attack_start_time)).Subscribe(_ => {
			Attack();
        });                
	}

	protected override void Attack()
	{
        if (!IngameDataStorage.Instance.IsSpashMode)
        {
            AttackDefaultMode();
            return;
        }

        AttackSplashMode();
    }

    private void AttackDefaultMode()
    {
		float timeCounter = 0;
        var targetCol = this._selectedSlot.col;

        MapDataManager mapData = MapDataManager.Instance;
 
 
        for (int i = GameDefine.CURRENT_MAX_ROW; i > -1; i--)
        {
            TileSlot targetTileSlot = mapData.getTileSlot(targetCol, i);

            // Each slot is locked only when its own timer fires, together with its damage. With
            // CURRENT_MAX_ROW at 8, nine slots are hit between 0 s and about 0.8 s.
            Observable.Timer(TimeSpan.FromSeconds(timeCounter)).Subscribe(_ => 
            {
                targetTileSlot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                targetTileSlot.OnDamgeByItem(this);
            });

            timeCounter += 0.1f;
        }
    }

    private void AttackSplashMode()
    {
        float timeCounter = 0;
        var targetCol = this._selectedSlot.col;
        int currentSplashUnderRow = -1;
        bool isSplashUnderRowStart = false;

        MapDataManager mapData = MapDataManager.Instance;

        for (int row = GameDefine.CURRENT_MAX_ROW; row > -1; row--)
        {
            TileSlot targetTileSlot = mapData.getTileSlot(targetCol, row);
            if(!isSplashUnderRowStart && targetTileSlot.IsSplashTile)
            {
                // The closures share this local, and the timers fire in descending row order. If
                // the first splash slot met is row 6, row 5 gets splash and the value drops to 4,
                // then row 4 gets it, and so on downward.
                currentSplashUnderRow = row - 1;
                isSplashUnderRowStart = true;
            }
                
            Observable.Timer(TimeSpan.FromSeconds(timeCounter)).Subscribe(_ => 
            {
                targetTileSlot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                if(currentSplashUnderRow == targetTileSlot.row)
                {
                    targetTileSlot.AddSplashTile();
                    currentSplashUnderRow--;
                }
                
                targetTileSlot.OnDamgeByItem(this);
            });

            // The cushion's damage timer is already scheduled, so the sweep hits the cushion and
            // then stops.
            if (targetTileSlot.code.Equals(GameDefine.BLOCK_CUSHION)) 
                break;
 
            timeCounter += 0.1f;
        }
    }
}
