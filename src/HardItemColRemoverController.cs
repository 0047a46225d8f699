/*
 * Sweeps the selected slot's row from the highest column index down to 0, damaging one slot every
 * 0.1 s, after placing an effect at the row's far end. PlayRunEffect starts two independent
 * timers: one runs Attack at attack_start_time, and the other removes the effect and calls
 * UseSuccess after a fixed 1.633 s. Attack chooses the default or the splash sweep from
 * IngameDataStorage's splash flag.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;
using Random = UnityEngine.Random;

public class HardItemColRemoverController : HardItemController
{
	protected override void PlayRunEffect()
	{
        GameObject effect = Instantiate(effectPrefab);
        effect.transform.SetParent(_selectedSlot.transform.parent);

        // The position is copied from the last-column slot of the selected row, then x is forced
        // to 4, so only y and z follow the row.
        Vector3 localPosition = MapDataManager.Instance.getTileSlot(GameDefine.CURRENT_MAX_COL, _selectedSlot.row).transform.localPosition;
        localPosition.x = 4;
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
        var targetRow = this._selectedSlot.row;

        MapDataManager mapData = MapDataManager.Instance;
        // Every slot in the row is locked now, before any damage. The 0.1 s steps mean that with
        // CURRENT_MAX_COL at 8, nine slots are hit between 0 s and about 0.8 s.
        for (int i = GameDefine.CURRENT_MAX_COL; i > -1; i--) 
        {
            TileSlot targetTileSlot = mapData.getTileSlot(i, targetRow);
            targetTileSlot.LockByTime(GameDefine.ROCKET_LOCK_TIME);

            Observable.Timer(TimeSpan.FromSeconds(timeCounter)).Subscribe(_ => 
            {
                targetTileSlot.OnDamgeByItem(this);
            });

            timeCounter += 0.1f;
        }
    }

    private void AttackSplashMode()
    {
        float timeCounter = 0;
        int currentSplashLeftCol = -1;
        int targetRow = this._selectedSlot.row;
        bool isSplashLeftColStart = false;

        MapDataManager mapData = MapDataManager.Instance;

        for (int col = GameDefine.CURRENT_MAX_COL; col > -1; col--)
        {
            TileSlot targetTileSlot = mapData.getTileSlot(col, targetRow);
            if(!isSplashLeftColStart && targetTileSlot.IsSplashTile)
            {
                // The closures share this local, and the timers fire in descending column order.
                // If the first splash slot met is col 6, col 5 gets splash and the value drops to
                // 4, then col 4 gets it, and so on leftward.
                currentSplashLeftCol = col - 1;
                isSplashLeftColStart = true;
            }
            

            Observable.Timer(TimeSpan.FromSeconds(timeCounter)).Subscribe(_ => 
            {
                targetTileSlot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                if(targetTileSlot.col == currentSplashLeftCol)
                {
                    targetTileSlot.AddSplashTile();
                    currentSplashLeftCol--;
                }
                
                targetTileSlot.OnDamgeByItem(this);
            });

            // The cushion's own damage timer is already scheduled, so the sweep hits the cushion
            // and then stops.
            if (targetTileSlot.code.Equals(GameDefine.BLOCK_CUSHION)) 
                break;
 
            timeCounter += 0.1f;
        }
    }
}
