/*
 * Animates the board in when a level starts and out when it finishes. Non-blocking slots are
 * grouped by their floored squared distance from a reference slot: (0,8) when showing and (8,0)
 * when hiding. Each group scales after a delay of key * 0.01 seconds, using a 0.2-second tween.
 * The counter that reaches the total fires COMPLETE and clears the groups, so the next collection
 * starts from an empty map.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class MapAppearAndDisAppearEffect : EventDispatcher
{
    public void LevelStart()
    {
        TileSlot standardSlot = Singleton<MapDataManager>.Instance.getTileSlot(0, 8);
        CollectTargetSlotsByDistance(standardSlot);
        Show();
    }
    public void LevelFinish()
    {
        TileSlot standardSlot = Singleton<MapDataManager>.Instance.getTileSlot(8,0);
        this.CollectTargetSlotsByDistance(standardSlot);
        Hide();
    }
    private void CollectTargetSlotsByDistance(TileSlot standardSlot)
    {
        List<TileSlot> allSlots = Singleton<MapDataManager>.Instance.GetAllSlots();
        _targetSlotList.Clear();

        foreach(TileSlot slot in allSlots)
        {
            if (slot.currentState != TILE_SLOT_STATE.BLOCKING)
            {
                // The distance is in board-local units: a slot 3 units across and 4 units up from
                // the reference gives 25, so it starts 0.25 seconds in.
                int sqrDistance = Mathf.FloorToInt((slot.transform.localPosition - standardSlot.transform.localPosition).sqrMagnitude);
                if (!_dicTargetSlots.ContainsKey(sqrDistance))
                {
                    _dicTargetSlots[sqrDistance] = new List<TileSlot>();
                }
                _dicTargetSlots[sqrDistance].Add(slot);
                _targetSlotList.Add(slot);
            }
        }
    }

    private void Show()
    {
        var keys = _dicTargetSlots.Keys;
        float maxTime = 0;
        int totalCount = 0;
        int currentCount = 0;
        foreach (var key in keys)
        {
            var list = _dicTargetSlots[key];
            float waitTime = key * 0.01f;
            maxTime = Mathf.Max(waitTime, maxTime);
            foreach (var tile in list)
            {
                // The collider stays off until the grow tween completes, so a slot cannot be
                // touched while it is still scaling up.
                tile.GetComponent<BoxCollider2D>().enabled = false;
                tile.gameObject.SetActive(true);
                tile.transform.localScale = new Vector3(0,0,0);
                totalCount++;
                Observable.Timer(TimeSpan.FromSeconds(waitTime)).Subscribe(__ =>
                {
                    tile.transform.DOScale(new Vector3(1,1,1), 0.2f).OnComplete(() =>
                    {
                        tile.GetComponent<BoxCollider2D>().enabled = true;
                        currentCount++;
                        if(totalCount == currentCount)
                        {
                            _dicTargetSlots.Clear();
                            DispatchEvent(EventDispatcher.COMPLETE);
                        }
                    });
                }).AddTo(this);
            }
        }
    }

    private void Hide()
    {
        var keys = _dicTargetSlots.Keys;
        float maxTime = 0;
        int totalCount = 0;
        int currentCount = 0;
        foreach (var key in keys)
        {
            var list = _dicTargetSlots[key];
            float waitTime = key * 0.01f;
            maxTime = Mathf.Max(waitTime, maxTime);
            foreach (var tile in list)
            {
                tile.gameObject.SetActive(true);
                totalCount++;
                // The slot is deactivated after shrinking to zero, leaving the board hidden when
                // COMPLETE fires.
                Observable.Timer(TimeSpan.FromSeconds(waitTime)).Subscribe(__ =>
                {
                    tile.transform.DOScale(new Vector3(0, 0, 0), 0.2f).OnComplete(() =>
                    {
                        tile.gameObject.SetActive(false);
                        currentCount++;
                        if (totalCount == currentCount)
                        {
                            _dicTargetSlots.Clear();
                            DispatchEvent(EventDispatcher.COMPLETE);
                        }
                    });
                }).AddTo(this);
            }
        }
    }

    Dictionary<int, List<TileSlot>> _dicTargetSlots = new Dictionary<int, List<TileSlot>>();
    List<TileSlot> _targetSlotList = new List<TileSlot>();
}
