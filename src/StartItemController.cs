/*
 * Places the player's chosen start items on the board at level start. Run takes a snapshot of the
 * slots that hold uncovered general blocks. For each item code it places a rocket, TNT or UFO on a
 * random slot from that snapshot, removing the slot so no two items share one. Half a second later
 * START_ITEM_COMPLETE is dispatched so listeners can continue.
 */
using UniRx;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartItemController : EventDispatcher, IController
{
    public static string START_ITEM_COMPLETE = "startItemComplete";

    private List<TileSlot> _targetSlots = new List<TileSlot>();

    public void Init()
    {
    }

    public void LevelStart()
    {
    }

    public void LevelFinish()
    {
    }

    public void Run()
    {
        SaveTargetSlots();

        // Codes other than the three start block types are skipped.
        foreach (var code in IngameDataStorage.Instance.UseStartItems)
        {
            switch (code)
            {
                //스타트아이템 3종: 로켓, TNT, 와일드카드
                case (int) START_BLOCK_TYPE.ROCKET:
                    PlaceRocket();
                    break;
                case (int) START_BLOCK_TYPE.TNT:
                    PlaceTNT();
                    break;
                case (int) START_BLOCK_TYPE.WILD:
                    PlaceWild();
                    break;
            }
        }

        //하나씩 놔두고, 애니메이션 할 시간을 잠시 가진뒤 끝낸다.
        Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => Complete());
    }

    private void PlaceRocket()
    {
        var targetSlot = GetTargetSlot();
        // When no eligible slot is left, the item is not placed.
        if (GameObjectUtil.ISNotNull(targetSlot))
        {
            var factory = BlockFactory.Instance;
            var block = factory.GetBlock(GameDefine.ROCKET);
            var matchingCode = factory.GetRandomMatchingCode();
            // Random.Range with int bounds excludes the upper bound, so it returns 0 or 1 and each
            // direction is picked half the time.
            var direction =
                (UnityEngine.Random.Range(0, 2) == 0
                    ? BLOCK_ROCKET_DIRECTION.COL
                    : BLOCK_ROCKET_DIRECTION.ROW);

            var rocket = block as BlockRocket;
            rocket.col = targetSlot.col;
            rocket.row = targetSlot.row;
            rocket.SetMatchingCode(matchingCode);
            rocket.SetDirection(direction);
            rocket.SetIcon();
            rocket.HideIcon();
            rocket.PlaceOnBoardByStartItem();
        }
    }

    private void PlaceWild()
    {
        var targetSlot = GetTargetSlot();
        if (GameObjectUtil.ISNotNull(targetSlot))
        {
            var factory = BlockFactory.Instance;
            // The UFO serves as the wild start item and gets a random matching code like the
            // others.
            var matchingCode = factory.GetRandomMatchingCode();
            var block = factory.GetBlock(GameDefine.UFO) as BlockUFO;
            block.SetMatchingCode(matchingCode);
            block.col = targetSlot.col;
            block.row = targetSlot.row;
            block.HideIcon();
            block.PlaceOnBoardByStartItem();
        }
    }

    private void PlaceTNT()
    {
        var targetSlot = GetTargetSlot();
        if (GameObjectUtil.ISNotNull(targetSlot))
        {
            var factory = BlockFactory.Instance;
            var matchingCode = factory.GetRandomMatchingCode();
            var block = factory.GetBlock(GameDefine.TNT) as BlockTNT;
            block.col = targetSlot.col;
            block.row = targetSlot.row;
            block.SetMatchingCode(matchingCode);
            block.HideIcon();
            block.PlaceOnBoardByStartItem();
        }
    }

    private void SaveTargetSlots()
    {
        List<TileSlot> allSlotList = MapDataManager.Instance.GetAllSlots();
        List<TileSlot> saveSlots = _targetSlots;
        // Clears the shared list in place, so slots left over from an earlier run are discarded.
        saveSlots.Clear();
        for (int i = 0; i < allSlotList.Count; i++)
        {
            var slot = allSlotList[i];
            // Only general blocks without a cover qualify, so specials, covered blocks and empty
            // slots are never replaced.
            if (slot.getBlock() is GeneralBlock && GameObjectUtil.ISNull(slot.getBlock().GetBlockCover()))
            {
                saveSlots.Add(slot);
            }
        }
    }

    private TileSlot GetTargetSlot()
    {
        TileSlot targetSlot = null;
        if (_targetSlots.Count > 0)
        {
            // Picks any index from 0 to Count - 1; the chosen slot is removed so later picks
            // cannot reuse it.
            int randomIndex = UnityEngine.Random.Range(0, _targetSlots.Count);
            targetSlot = _targetSlots[randomIndex];
            _targetSlots.Remove(targetSlot);
        }

        // Returns null when no slot is left, which the callers check.
        return targetSlot;
    }

    private void Complete()
    {
        DispatchEvent(START_ITEM_COMPLETE);
    }
}
