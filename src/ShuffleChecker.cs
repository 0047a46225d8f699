/*
 * Decides whether the board still has a move and shuffles it when it does not. Check scans every
 * cell and trial-swaps its block, in the data model only, with the slots at col + 1 and row - 1,
 * testing for a line of three or a 2x2 match; any hit ends the scan. A scan that finds nothing
 * permutes the collected movable blocks, tweens them into place and checks again on the next
 * frame. A run ends by handing control to the level result check, or by forcing game over once
 * more than three scans in a row found no move.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UniRx;

public class ShuffleChecker : EventDispatcher, IController, IFlowController
{
    #region 변수 
    private LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.SHUFFLE;
    public LOGIC_SEQUENCE logicSequence => _logicSequence;
    /// <summary>
    /// Number of scans in the current run that found no move; only execute resets it, so
    /// JustShuffleCheckNotNextLogic adds to the same count.
    /// </summary>
    private int _currentShuffleContinueCount;
    /// <summary>
    /// Filled together with _shuffleBlockBuffer, so index i of one pairs with index i of the other;
    /// Shuffle relies on both having equal length.
    /// </summary>
    private List<TileSlot> _collectedShuffleEnableSlots = new List<TileSlot>();
    private List<Block> _shuffleBlockBuffer = new List<Block>();
    /// <summary>
    /// Buffer handed to the map manager's clockwise tile lookup in the 2x2 check.
    /// </summary>
    private List<TileSlot> _checkedTilesFor2by2 = new List<TileSlot>();
    private MapDataManager _mapDataManager;
    #endregion
    #region interface
    public void execute(ObserverData data)
    {
        // The count restarts at zero and the combo flag is cleared; if the flag is set later, it
        // stops a shuffle from scheduling its follow-up check.
        _currentShuffleContinueCount = 0;
        ComboChecker.IsComboForShuffleCheck = false;
        CheckHost();
    }

    /// <summary>
    /// Runs the same check and shuffle as CheckHost, but when a move exists it returns without
    /// advancing to the level result check.
    /// </summary>
    public void JustShuffleCheckNotNextLogic()
    {
        Refresh();
        
        if (Check())
        {
            if (CheckShuffleContinousCountOver())
            {
                GameManager.Instance.getController<LevelResultChecker>().ForceGameOverOnCantShuffle();
                return;
            }
            Shuffle();
        }
    }
    #endregion
    

    private void CheckHost()
    {
        // Buffers are cleared first, so a scan that finds no move shuffles only the slots
        // collected in this pass.
        Refresh(); 
        
        if (!Check())
        {
            NextLogic();
            return;
        }

        // Counts this failed scan: the first three allow a shuffle, and the fourth in one run
        // forces game over instead.
        if (CheckShuffleContinousCountOver())
        {
            GameManager.Instance.getController<LevelResultChecker>().ForceGameOverOnCantShuffle();
            return;
        }

        Shuffle();
    }

    private bool Check()
    {
        // Scans rows from CURRENT_MAX_ROW down to CURRENT_MIN_ROW, and in each row the columns
        // from CURRENT_MIN_COL up to maxCol.
        var minRow = GameDefine.CURRENT_MIN_ROW;
        var maxCol = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;

        for (int currentRow = GameDefine.CURRENT_MAX_ROW; minRow <= currentRow; currentRow--)
        {
            for (var currentCol = GameDefine.CURRENT_MIN_COL; currentCol <= maxCol; currentCol++)
            {
                // A move exists, so the answer is no shuffle; the partly filled buffers are not
                // used on this path.
                if (IsMatchingSwapLeftRight(currentCol, currentRow))
                    return false;

                if (IsMatchingSwapUpDown(currentCol, currentRow))
                    return false;

                // Reached only when neither swap from this cell matches, so a completed scan has
                // visited and collected from every cell.
                CollectTheShuffleTargetSlot(currentCol, currentRow);
            }
        }

        // True means the whole board was scanned without finding a move, and a shuffle is needed.
        return true;
    }

    private void Refresh()
    {
        _collectedShuffleEnableSlots.Clear();
        _shuffleBlockBuffer.Clear();
    }

    private void Shuffle()
    {
        Debug.Log("shuffle gogo");

        // Only the block order is permuted; the slot list keeps its scan order, so block i goes to
        // slot i.
        CollectionUtil.Shuffle(_shuffleBlockBuffer);

        for (int i = 0; i < _collectedShuffleEnableSlots.Count; i++)
        {
            var destSlot = _collectedShuffleEnableSlots[i];
            var targetBlock = _shuffleBlockBuffer[i];
            MoveToDestSlot(targetBlock, destSlot, i);
        }
    }

    private void MoveToDestSlot(Block block, TileSlot destSlot, int currentIndex)
    {
        // The block is connected to its new slot before any movement; the tween only brings its
        // transform there.
        destSlot.connectBlock(block);
        var destPos = destSlot.transform.position;
        var blockPos = block.transform.position;
        // Worked example: a block at (0,0) with destination (2,0) gives midPos (-0.5,0), so the
        // block backs off half a unit before travelling to the slot.
        var midPos = (destPos - blockPos).normalized * -0.5f + blockPos;

        //  위로갔다가 내려오는 느낌으로 mid 좌표 계산
        var sequence = DOTween.Sequence();
        sequence.Append(block.transform.DOMove(midPos, 0.2f));
        sequence.Append(block.transform.DOMove(destPos, 0.4f));
        sequence.onComplete = () =>
        {
            // Reparenting and zeroing the local position pin the block to the slot's centre after
            // the tween.
            block.transform.SetParent(destSlot.transform);
            block.transform.localPosition = Vector2.zero;
            
            destSlot.ComboCheck();

            // 마지막 요소이면 체크
            if (currentIndex + 1 == _collectedShuffleEnableSlots.Count
                && !ComboChecker.IsComboForShuffleCheck)
            {
                // Only the tween for the last index, with no combo flagged, restarts the check,
                // one frame later; AddTo ends the subscription if this component is destroyed.
                _ = Observable.TimerFrame(1).Subscribe(__ => { CheckHost(); }).AddTo(this);
            }
        };
    }

    private void NextLogic()
    {
        // Tells listeners the step is complete, then hands the flow to the level result check.
        DispatchEvent(EventDispatcher.COMPLETE);
        GameManager.Instance.executeLogic(LOGIC_SEQUENCE.LEVEL_RESULT_CHECK, default(ObserverData), true);
    }

    private bool CheckShuffleContinousCountOver()
    {
        _currentShuffleContinueCount++;
        // Example: calls one to three return false; the fourth call, with the count at 4, returns
        // true.
        if (_currentShuffleContinueCount > 3)
            return true;

        return false;
    }

    private void CollectTheShuffleTargetSlot(int col, int row)
    {
        var targetSlot = _mapDataManager.getTileSlot(col, row);
        // Empty slots, non-matching blocks and blocks that cannot drop stay where they are during
        // a shuffle.
        if (targetSlot.IsEmpty())
            return;

        var targetBlock = targetSlot.getBlock();
        if (targetBlock.IsMatchingBlock == false)
            return;

        if (targetBlock.IsDropEnableBlock == false)
            return;


        // Slot and block are added together, so both lists stay the same length.
        _collectedShuffleEnableSlots.Add(targetSlot);
        _shuffleBlockBuffer.Add(targetBlock);
    }

    #region Left, Right Swap
    private bool IsMatchingSwapLeftRight(int col, int row)
    {
        TileSlot currentSlot = _mapDataManager.getTileSlot(col, row);
        TileSlot compareSlot = _mapDataManager.getTileSlot(col + 1, row);

        // special block 끼리 바꿔도 shuffle 하지 않기
        if (CheckMixBlocks(currentSlot, compareSlot))
        {
            // Two swappable special blocks next to each other count as an available move, so no
            // shuffle happens.
            return true;
        }

        // SwapData changes only the board model, and only when both slots hold drop-enabled
        // matching blocks; every path below swaps back, so the board is left as it was found.
        if (SwapData(currentSlot, compareSlot))
        {
            // Each slot is tested after the swap, since either moved block can complete a line.
            if (MatchingCheck(currentSlot, compareSlot))
            {
                SwapData(currentSlot, compareSlot);
                return true;
            }

            if (MatchingCheck(compareSlot, currentSlot))
            {
                SwapData(currentSlot, compareSlot);
                return true;
            }

            SwapData(currentSlot, compareSlot);
        }

        return false;
    }

    private bool CheckMixBlocks(TileSlot currentSlot, TileSlot compareSlot)
    {
        if (IsTheSwapEnableSpecial(currentSlot) &&
            IsTheSwapEnableSpecial(compareSlot))
        {
            return true;
        }

        return false;
    }

    private bool IsMatchingSwapUpDown(int col, int row)
    {
        TileSlot currentSlot = _mapDataManager.getTileSlot(col, row);
        TileSlot compareSlot = _mapDataManager.getTileSlot(col, row - 1);

        // special block 끼리 바꿔도 shuffle 하지 않기
        if (CheckMixBlocks(currentSlot, compareSlot))
        {
            // Runs the same test as the left-right case, against the slot at row - 1.
            return true;
        }

        if (SwapData(currentSlot, compareSlot))
        {
            if (MatchingCheck(currentSlot, compareSlot))
            {
                SwapData(currentSlot, compareSlot);
                return true;
            }

            if (MatchingCheck(compareSlot, currentSlot))
            {
                SwapData(currentSlot, compareSlot);
                return true;
            }

            SwapData(currentSlot, compareSlot);
        }

        return false;
    }

    private bool SwapData(TileSlot fTile, TileSlot sTile)
    {
        if (IsSwapEnable(fTile, sTile))
        {
            var fBlock = fTile.getBlock();
            var sBlock = sTile.getBlock();
            // Both blocks are read before either slot is disconnected, so each can then be
            // connected to the other slot.
            fTile.disconnectBlock();
            sTile.disconnectBlock();

            fTile.connectBlock(sBlock);
            sTile.connectBlock(fBlock);
            return true;
        }

        return false;
    }



    private bool MatchingCheck(TileSlot fTile, TileSlot sTile)
    {
        // Line counts include the key slot and stop at 3, so 3 means a line of three or more.
        int rowLine = RowLineCheck(fTile, 3);
        int colLine = ColLineCheck(fTile, 3);
        if (rowLine > 2 || colLine > 2)
        {
            return true;
        }

        // A pair in either direction counts as a move only if the 2x2 test also passes.
        if (rowLine == 2 || colLine == 2)
        {
            if (Is2By2Matching(fTile))
            {
                return true;
            }
        }

        return false;
    }

    private int RowLineCheck(TileSlot keySlot, int maxStreak)
    {
        // Counts outward to the left, then to the right, starting at 1 for the key; for example,
        // two matching blocks to the left and one to the right stop the count at 3.
        var currentCol = keySlot.col - 1;
        var currentRow = keySlot.row;
        var count = 1;

        var comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);

        while (IsMatching(keySlot, comparedSlot))
        {
            if (count >= maxStreak)
            {
                break;
            }
            currentCol--;//start slot
            comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
            ++count;
        }


        currentCol = keySlot.col + 1;
        comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);

        while (IsMatching(keySlot, comparedSlot))
        {
            if (count >= maxStreak)
            {
                break;
            }
            currentCol++;//start slot
            comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
            ++count;
        }

        return count;
    }

    private int ColLineCheck(TileSlot keySlot, int maxStreak)
    {
        // Counts the same way as RowLineCheck but along the column: the row - 1 side first, then
        // row + 1, capped at maxStreak.
        int currentCol = keySlot.col;
        int currentRow = keySlot.row - 1;
        int count = 1;

        var comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
        while (IsMatching(keySlot, comparedSlot))
        {
            if (count >= maxStreak)
            {
                break;
            }

            currentRow--;//start slot
            comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
            ++count;
        }

        currentRow = keySlot.row + 1;
        comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
        while (IsMatching(keySlot, comparedSlot))
        {
            if (count >= maxStreak)
            {
                break;
            }

            currentRow++;//start slot
            comparedSlot = _mapDataManager.getTileSlot(currentCol, currentRow);
            ++count;
        }

        return count;
    }
    #endregion

    private bool IsSwapEnable(TileSlot a, TileSlot b)
    {
        return IsTheSwapEnable(a) && IsTheSwapEnable(b);
    }

    bool IsTheSwapEnableSpecial(TileSlot target)
    {
        if (GameObjectUtil.ISNull(target) || target.IsEmpty())
        {
            return false;
        }

        var targetBlock = target.getBlock();

        // special block check
        if (!(targetBlock is SpecialBlock) || !targetBlock.IsDropEnableBlock)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A slot can take part in a trial swap only when it holds a block that is both drop-enabled
    /// and matching.
    /// </summary>
    private bool IsTheSwapEnable(TileSlot target)
    {
        if (GameObjectUtil.ISNull(target) || target.IsEmpty())
        {
            return false;
        }

        Block targetBlock = target.getBlock();

        if (!targetBlock.IsDropEnableBlock)
        {
            return false;
        }
        if (!targetBlock.IsMatchingBlock)
        {
            return false;
        }

        return true;
    }

    #region 2by2 check
    private bool Is2By2Matching(TileSlot keySlot)
    {
        int streak = 0;
        
        // The key slot is skipped if it appears in the returned tiles; streak starts at 1 to count
        // it.
        var clockwiseTiles = _mapDataManager.GetRightUnderClockWiseTile(keySlot, _checkedTilesFor2by2);
        streak = 1;

        foreach (var slot in clockwiseTiles)
        {
            if (slot.Equals(keySlot))
                continue;

            if (IsMatching(keySlot, slot))
            {
                streak++;
                // The key plus three matching tiles makes four, which counts as a 2x2 match.
                if (streak >= 4)
                    return true;
            }
        }

        return false;
    }
    #endregion
    #region 2by2 check



    private bool IsMatching(TileSlot aSlot, TileSlot bSlot)
    {
        if (GameObjectUtil.ISNull(aSlot) || GameObjectUtil.ISNull(bSlot))
        {
            return false;
        }

        var aBlock = aSlot.getBlock();
        var bBlock = bSlot.getBlock();

        // check normal block
        if (!CanMatchingBlock(aBlock) || !CanMatchingBlock(bBlock))
        {
            return false;
        }

        // Codes are read from the slots, after both blocks were confirmed to exist and to be
        // matching blocks.
        return (aSlot.Matching_code == bSlot.Matching_code);
    }

    private bool CanMatchingBlock(Block block)
    {
        if (GameObjectUtil.ISNull(block))
        {
            return false;
        }

        if (!block.IsMatchingBlock)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region inherit
    public void Init()
    {
    }

    public void LevelStart()
    {
        // The map manager is fetched here, so a level must start before any check runs.
        _mapDataManager = MapDataManager.Instance;
    }

    public void LevelFinish()
    {
    }
    #endregion
}
