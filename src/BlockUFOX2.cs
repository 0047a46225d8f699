/*
 * The effect of two UFOs combined, which hits every slot on the board in waves spreading out from
 * its own slot. It first groups all non-sleeping slots by squared distance and plays a swap effect
 * that holds a drop lock. It also shakes the board, then waits 3.283 s. After the wait it damages
 * each group on a delay that grows with that distance. Once the last wave has fired, it leaves its
 * slot, goes back to the block pool and releases the drop lock.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class BlockUFOX2 : BlockMix
{


    public override void Run()
    {
        Attack();
    }

    protected override void Attack()
    {
        CollectTargetSlotsByDistance();
        PlayActionEffect();
        ShakeBoard();

        // The wait before the waves start is fixed; it does not follow the length of the action
        // effect.
        Observable.Timer(System.TimeSpan.FromSeconds(3.283f)).Subscribe(_ =>
        {
            Annihilation();
        });

        AudioController.Play("pm_sfx_in_wild_double_shoot");
    }

    private void PlayActionEffect()
    {
        // This lock is released only in ReturnThis, so falling blocks stay paused until the last
        // wave has fired.
        Singleton<DropController>.Instance.AddDropLockCount();

        Transform effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_WxWAction");
        Effector effector = effect.GetComponent<Effector>();
        string trigger = GetActionTrigger();
        GameObjectUtil.SetParentWithZeroPos(effect.transform, this.transform.parent);

        effector.Play(trigger);
        
        effector.AddOnCompleteListener(() =>
        {
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
        });
    }

    private string GetActionTrigger()
    {
        string result = "Block_WxWAction_";
        // Chooses the left-right animation when the two swapped slots share a row, and up-down
        // otherwise.
        if(_selectedSlot.row == _subSlot.row)
        {
            result += "LR";
        }
        else
        {
            result += "UD";
        }
        return result;
    }

    /// <summary>
    /// Keys are the floored squared distance from this UFO's slot; each holds the slots at that
    /// distance.
    /// </summary>
    private Dictionary<int, List<TileSlot>> _dicTargetSlots = new Dictionary<int, List<TileSlot>>();
    private List<TileSlot> _targetSlotList = new List<TileSlot>();
    private void Annihilation()
    {
        Dictionary<int, List<TileSlot>>.KeyCollection keys = _dicTargetSlots.Keys;
        float maxKeySeconds = 0;
        foreach (int key in keys)
        {
            List<TileSlot> slots = _dicTargetSlots[key];
            // A wave's delay is its key times 0.01 s, so a slot 2 units away (key 4) is hit after
            // 0.04 s and slots farther away later.
            float seconds = key * 0.01f;
            maxKeySeconds = Mathf.Max(seconds, maxKeySeconds);
            foreach (TileSlot slot in slots)
            {
                var target = slot;
                if (!target.IsSleep)
                    target.LockByTime(2);

                Observable.Timer(System.TimeSpan.FromSeconds(seconds)).Subscribe(__ =>
                {
                    // The UFO's own slot is checked for splash when each hit fires, not when the
                    // waves are planned.
                    if (_connectedSlot.IsSplashTile)
                    {
                        target.AddSplashTile();
                    }

                    target.OnDamageBy(this);
                }).AddTo(this);
            }
        }

        // The return waits one step past the largest delay, so it always comes after the last
        // wave.
        Observable.Timer(System.TimeSpan.FromSeconds(maxKeySeconds + 0.01f)).Subscribe(_ =>
        {
            ReturnThis();
        }).AddTo(this);
    }

    private void ShakeBoard()
    {
        Singleton<BlockBoard>.Instance.boardShaker.Shake(ShakeType.UFO_X_UFO);
    }

    private void ReturnThis()
    {
        _connectedSlot.disconnectBlock();
        Singleton<BlockFactory>.Instance.ReturnBlock(this);

        Singleton<DropController>.Instance.DecreaseDropLockCount();
    }

    private void CollectTargetSlotsByDistance()
    {
        List<TileSlot> slots = Singleton<MapDataManager>.Instance.GetAllSlots();
        foreach (TileSlot slot in slots)
        {
            if (slot.currentState != TILE_SLOT_STATE.SLEEP)
            {
                // Flooring the squared distance makes slots at equal distance share a key, so they
                // are hit in the same wave.
                int key = Mathf.FloorToInt((slot.transform.localPosition - _connectedSlot.transform.localPosition).sqrMagnitude);
                if (!_dicTargetSlots.ContainsKey(key))
                {
                    _dicTargetSlots[key] = new List<TileSlot>();
                }
                _dicTargetSlots[key].Add(slot);
                _targetSlotList.Add(slot);
            }
        }
    }

    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        // Both collections are cleared so a pooled UFO does not reuse the previous attack's
        // targets.
        _dicTargetSlots.Clear();
        _targetSlotList.Clear();
    }
}
