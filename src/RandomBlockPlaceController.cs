/*
 * Places new blocks in the given slots while trying not to create matches. Slots are filled in
 * list order. For each one, a code is drawn from BlockFactory and redrawn while it would complete
 * a run of 3 or more in a row or column, or a 2x2 square, with blocks already present. When the
 * retry limit is hit, the last code drawn is placed even if it still matches. All the work runs
 * inside the constructor.
 */
using System;
using System.Collections.Generic;

public class RandomBlockPlaceController
{
    private MapDataManager _mapDataManager;
    private BlockFactory _blockFactory;

    private int _allDropBlockCount;

    List<TileSlot> checkedTileFor2by2 = new List<TileSlot>();

    public RandomBlockPlaceController(List<TileSlot> slots)
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
        _blockFactory = Singleton<BlockFactory>.Instance;
        Check(slots);
    }

    private void Check(List<TileSlot> slots)
    {
        // The number of drop-block kinds sets one of the two retry limits.
        _allDropBlockCount = _mapDataManager.allDropBlocks.Count;           //드랍 블럭 종류

        for (int i = 0; i < slots.Count; i++)
        {
            TileSlot slot = slots[i];
            var compareCode = _blockFactory.GetCode();
            Dictionary<string, string> checkedBlockCodes = new Dictionary<string, string>();

            var totalCount = 0;
            // The limits are checked before the current code is recorded. The loop stops once more
            // distinct rejected codes have been recorded than there are drop-block kinds, or once
            // totalCount exceeds 10, which allows at most 11 redraws.
            while (RowLineCheck(slot.col, slot.row, compareCode) > 2 ||
                ColLineCheck(slot.col, slot.row, compareCode) > 2 || Is2By2Matching(slot, compareCode))
            {
                if (CheckLimitMatchingCheck(checkedBlockCodes) || totalCount > 10)
                {
                    break;
                }
                totalCount++;
                checkedBlockCodes[compareCode] = compareCode;
                compareCode = _blockFactory.GetCode();
            }

            checkedBlockCodes.Clear();
            totalCount = 0;
            var block = _blockFactory.GetBlock(compareCode);
            slot.AddBlock(block);
        }
    }

    private bool CheckLimitMatchingCheck(Dictionary<string, string> checkedBlockCodes)
    {
        return checkedBlockCodes.Count > _allDropBlockCount;
    }

    #region 가로 예외 체크
    /// <summary>
    /// The slot being filled has no block yet, so the starting streak of 1 stands for the candidate
    /// code. The walk returns as soon as a third matching slot is reached, so the result is only
    /// meaningful as "more than 2 or not". Example: one match on the left and one on the right give
    /// 3, which causes a redraw.
    /// </summary>
    private int RowLineCheck(int pCol, int pRow, string compareCode)
    {
        var col = pCol - 1;
        var row = pRow;
        var streak = 1;
        var targetSlot = _mapDataManager.getTileSlot(col, row);

        while (IsMatching(targetSlot, compareCode))
        {
            if (streak > 2)
            {
                return streak;
            }
            col--;
            streak++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
        }

        col = pCol + 1;
        targetSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(targetSlot, compareCode))
        {
            if (streak > 2)
            {
                return streak;
            }
            col++;
            streak++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
        }

        return streak;
    }
    #endregion

    #region 세로 예외 체크
    /// <summary>
    /// The vertical counterpart of RowLineCheck, walking down in row and then up from pRow.
    /// </summary>
    private int ColLineCheck(int pCol, int pRow, string compareCode)
    {
        var col = pCol;
        var row = pRow - 1;
        var streak = 1;
        var targetSlot = _mapDataManager.getTileSlot(col, row);

        while (IsMatching(targetSlot, compareCode))
        {
            if (streak > 2)
            {
                return streak;
            }
            row--;
            streak++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
        }

        row = pRow + 1;
        targetSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(targetSlot, compareCode))
        {
            if (streak > 2)
            {
                return streak;
            }
            row++;
            streak++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
        }

        return streak;
    }
    #endregion
    #region 2by2
    /// <summary>
    /// Tests the four squares that GetRightUnderClockWiseTile, GetRightTopClockWiseTile,
    /// GetLeftUnderClockWiseTile and GetLeftTopClockWiseTile return around the slot, and returns
    /// true at the first one that is complete.
    /// </summary>
    private bool Is2By2Matching(TileSlot keySlot, string code)
    {
        List<TileSlot> squareSlots = _mapDataManager.GetRightUnderClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(squareSlots, keySlot, code)) return true;

        squareSlots = _mapDataManager.GetRightTopClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(squareSlots, keySlot, code)) return true;

        squareSlots = _mapDataManager.GetLeftUnderClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(squareSlots, keySlot, code)) return true;

        squareSlots = _mapDataManager.GetLeftTopClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(squareSlots, keySlot, code)) return true;

        return false;
    }

    private bool LoopFor2By2Matching(List<TileSlot> list, TileSlot keySlot, string code)
    {
        // The count starts at 1 for the candidate code in the slot being filled. The slot itself
        // is skipped, so three matching slots reach 4.
        int count = 1;
        foreach (var target in list)
        {
            if (target.Equals(keySlot)) continue;
            if (IsMatching(target, code))
            {
                count++;
                if (count >= 4)
                {
                    return true;
                }
            }
        }
        return false;
    }

    #endregion
    #region Util

    /// <summary>
    /// Unlike ComboChecker's check, this one ignores block state and position. It only needs an
    /// existing slot with a non-empty Matching_code, a matchable block, and an ordinal match of the
    /// code.
    /// </summary>
    private bool IsMatching(TileSlot checkSlot, string bCode)
    {
        //존재하지 않는 슬롯인 경우
        if (GameObjectUtil.ISNull(checkSlot)) return false;
        //연결된 블럭이 없는 경우
        if (string.IsNullOrEmpty(checkSlot.Matching_code)) return false;

        Block checkBlock = checkSlot.getBlock();

        if (!CanMatchingBlock(checkBlock)) return false;

        return checkSlot.Matching_code.Equals(bCode, StringComparison.Ordinal);
    }

    private bool CanMatchingBlock(Block block)
    {
        if (GameObjectUtil.ISNull(block)) return false;
        if (block.IsMatchingBlock == false) return false;

        return true;
    }

    #endregion
}
