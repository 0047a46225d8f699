/*
 * Finds matches that form without a player move, either in a scan right after a level's blocks are
 * placed or when a dropped block arrives at a slot, and passes each match to the game's
 * special-block logic. Each check starts from one key slot. Runs in its row and column are
 * measured, and the shape is classified in a fixed priority order. The key may then move to
 * another matched slot, the matched blocks are popped or damaged, nearby obstacles are told, and
 * SPECIAL_BLOCK_MAKE runs. The key slot, streaks and working lists are instance fields that
 * Refresh resets, so one check must finish before the next begins.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Init must run before LevelStart, because every check uses the managers it caches.
/// </summary>
public class ComboChecker : MonoBehaviour, IController
{
    [SerializeField] HintController _hintController;
    List<TileSlot> _matchingSlots = new List<TileSlot>();
    /// <summary>
    /// Set to true whenever a check finds a match; nothing in this class sets it back to false.
    /// </summary>
    public static bool IsComboForShuffleCheck = false;
    List<TileSlot> _rowLineMachingSlots = new List<TileSlot>();
    List<TileSlot> _colLineMachingSlots = new List<TileSlot>();
    /// <summary>
    /// Matched slots that FindKeySlot has ruled out as the key because their block has a cover or
    /// is TNT; cleared at the start of each check.
    /// </summary>
    List<TileSlot> _hasLayerdObtacleTiles = new List<TileSlot>();

    private MapDataManager _mapDataManager;
    private TileSlot _keySlot;
    private IngameDataStorage _inGameDataStorage;

    private int _colStreak;
    private int _rowStreak;
    /// <summary>
    /// Read from the slot that started the check, before FindKeySlot may move _keySlot to another
    /// matched slot.
    /// </summary>
    private string _matchingCode;
    private MATCHING_TYPE _matching_type;

    public void Init()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
        _inGameDataStorage = Singleton<IngameDataStorage>.Instance;
    }

    public void LevelStart()
    {
        AddTileSlotEvent();
        // UniRx's TimerFrame(1) runs the start-of-level scan one frame after the drop listeners
        // are attached.
        Observable.TimerFrame(1).Subscribe(_ =>
        {
            comboCheckOnLevelStart();
        });
    }

    //레벨 초기화(블럭 놓기) 이후 계획된 콤보 체크
    private void comboCheckOnLevelStart()
    {
        // Rows are scanned from CURRENT_MAX_ROW down to CURRENT_MIN_ROW, and columns from
        // CURRENT_MIN_COL up to CURRENT_MIN_COL + CURRENT_MAX_COL inclusive. A block put into
        // ON_DAMAGE by an earlier check fails CanMatchingBlock, so it does not start a second
        // check.
        var minRow = GameDefine.CURRENT_MIN_ROW;
        var maxCol = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;
        for (int row = GameDefine.CURRENT_MAX_ROW; row >= minRow; row--)
        {
            for (int col = GameDefine.CURRENT_MIN_COL; col <= maxCol; col++)
            {
                var slot = _mapDataManager.getTileSlot(col, row);
                var block = slot.getBlock();
                if (CanMatchingBlock(block))
                {
                    _keySlot = slot;
                    ComboCheck();
                }
            }
        }
    }

    private void AddTileSlotEvent()
    {
        foreach (var item in Singleton<MapDataManager>.Instance.GetAllSlots())
        {
            item.AddEventListener(BLOCK_EVENT_TYPE.COMBO_CHECK_ON_DROP_ARRIVE, OnBlockArriveDropHandler);
        }
    }

    private void OnBlockArriveDropHandler(string type, TileSlot tile)
    {
        // The slot where the dropped block arrived becomes the key for a full check.
        _keySlot = tile;
        ComboCheck();
    }

    private void Refresh()
    {
        _hasLayerdObtacleTiles.Clear();
        _matchingSlots.Clear();
        _colLineMachingSlots.Clear();
        _rowLineMachingSlots.Clear();

        // Both streaks start at 1 because the key slot counts as part of its own run.
        _colStreak = 1;
        _rowStreak = 1;
    }

    private void ComboCheck()
    {
        // The order matters: CheckByOrder fills _matchingSlots, FindKeySlot reads that list, and
        // the removal, obstacle and special-block steps all use the final list and key. A FAIL
        // result stops the check before any block is touched.
        Refresh();
        _matchingCode = _keySlot.Matching_code;

        CheckByOrder();
        FindKeySlot();

        if (_matching_type != MATCHING_TYPE.FAIL)
        {
            _hintController.StopTimer();
            IsComboForShuffleCheck = true;
            RemoveMathingBlocks();
            CheckAroundObstacle();
            GoToMakeSpecialBlock();
        }
    }

    private void GoToDropCompleteCheckLogic()
    {
       Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.DROP, new ObserverData());
    }

    #region 매칭 체크  
    /// <summary>
    /// Shapes are tried in priority order: 5 in a row, 5 in a column, crossing runs of 3, 4 in a
    /// row, 4 in a column, 2x2, then a plain run of 3. For example, two matches left and two right
    /// of the key give a row streak of 5, so the result is M_5_BY_1 even if the column also holds a
    /// run of 3.
    /// </summary>
    private void CheckByOrder()
    {
        List<TileSlot> rowMatchings = new List<TileSlot>();
        List<TileSlot> colMatchings = new List<TileSlot>();
        var pCol = _keySlot.col;
        var pRow = _keySlot.row;

        _matching_type = MATCHING_TYPE.FAIL;
        // Both scans are capped at 5, so a longer run still reports 5 and lists only five slots.
        _rowStreak = RowLineCheck(pCol, pRow, 5, rowMatchings);
        _colStreak = ColLineCheck(pCol, pRow, 5, colMatchings);

        if (_rowStreak >= 5)
        {
            _matching_type = MATCHING_TYPE.M_5_BY_1;
            _matchingSlots.AddRange(rowMatchings);
            return;
        }
        else if (_colStreak >= 5)
        {
            _matching_type = MATCHING_TYPE.M_1_BY_5;
            _matchingSlots.AddRange(colMatchings);
            return;
        }
        else if (Check3By3(rowMatchings, colMatchings))
        {
            _matching_type = MATCHING_TYPE.M_3_BY_3;
            return;
        }
        else if (_rowStreak >= 4)
        {
            _matching_type = MATCHING_TYPE.M_4_BY_1;
            _matchingSlots.AddRange(rowMatchings);
            return;
        }
        else if (_colStreak >= 4)
        {
            _matching_type = MATCHING_TYPE.M_1_BY_4;
            _matchingSlots.AddRange(colMatchings);
            return;
        }
        else if (Is2By2Matching(_keySlot))
        {
            _matching_type = MATCHING_TYPE.M_2_BY_2;
            _rowStreak = 2;
            _colStreak = 2;
            return;
        }
        else
        {
            // Only runs of exactly 3 reach here, and at most one of them: two runs of 3 would
            // already have been taken by Check3By3. If neither run reaches 3, the type stays FAIL.
            if (_rowStreak > 2)
            {
                _matchingSlots.AddRange(rowMatchings);
                _matching_type = MATCHING_TYPE.DEFAULT;
            }
            if (_colStreak > 2)
            {
                _matching_type = MATCHING_TYPE.DEFAULT;
                _matchingSlots.AddRange(colMatchings);
            }
        }

        // A plain run of 3 becomes M_2_BY_2 when any of its slots also completes a square. On
        // success Is2By2Matching replaces _matchingSlots with that square, so the loop goes on
        // over the square's slots.
        for (int i = 0; i < _matchingSlots.Count; i++)
        {
            var item = _matchingSlots[i];

            if (Is2By2Matching(item))
            {
                _matching_type = MATCHING_TYPE.M_2_BY_2;
            }
        }
    }

    /// <summary>
    /// Returns true for an L or T shape. If the key sits on two runs of 3 or more, both runs are
    /// merged. Otherwise each slot of the key's single long run is checked for a run of 3 or more
    /// across it, capped at 4. The first slot that has one decides the result: the shape is
    /// accepted unless that slot is the centre of a full cross.
    /// </summary>
    private bool Check3By3(List<TileSlot> rowMatchings, List<TileSlot> colMatchings)
    {
        var rowMatchingCount = rowMatchings.Count;
        var colMatchingCount = colMatchings.Count;
        List<TileSlot> checkMatchingSlot = new List<TileSlot>(3);

        if (rowMatchingCount > 2 && colMatchingCount > 2)
        {
            // The key is in both lists, so it is dropped from the row list to add it only once.
            rowMatchings.Remove(_keySlot);
            _matchingSlots.AddRange(rowMatchings);
            _matchingSlots.AddRange(colMatchings);
            return true;
        }

        if (rowMatchingCount > 2)
        {
            foreach (var item in rowMatchings)
            {
                checkMatchingSlot.Clear();
                colMatchingCount = ColLineCheck(item.col, item.row, 4, checkMatchingSlot);
                if (colMatchingCount > 2)
                {
                    if (!CheckCrossMatching(item))
                    {
                        rowMatchings.Remove(_keySlot);
                        _matchingSlots.AddRange(rowMatchings);
                        _matchingSlots.AddRange(checkMatchingSlot);
                        // The streaks are overwritten with the lengths of the two runs that make
                        // up the shape.
                        _rowStreak = rowMatchingCount;
                        _colStreak = colMatchingCount;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        else if (colMatchingCount > 2)
        {
            foreach (var item in colMatchings)
            {
                checkMatchingSlot.Clear();
                rowMatchingCount = RowLineCheck(item.col, item.row, 4, checkMatchingSlot);
                if (rowMatchingCount > 2)
                {
                    if (!CheckCrossMatching(item))
                    {
                        colMatchings.Remove(_keySlot);
                        _matchingSlots.AddRange(colMatchings);
                        _matchingSlots.AddRange(checkMatchingSlot);
                        _rowStreak = rowMatchingCount;
                        _colStreak = colMatchingCount;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        return false;
    }

    //key slot의 4 방향이  key slot matching_code인 경우 true (십 일 ㅗ ㅏ ㅓ 모양)
    private bool CheckCrossMatching(TileSlot slot)
    {
        bool isCross = false;
        List<TileSlot> aroundSlots = Singleton<MapDataManager>.Instance.getTileSlot4Dir(slot);
        if (aroundSlots.Count >= 4)
        {
            foreach (var item in aroundSlots)
            {
                if (item.Matching_code != slot.Matching_code)
                {
                    isCross = false;
                    break;
                }
                else
                {
                    isCross = true;
                }
            }
            return isCross;
        }
        return isCross;
    }
    #endregion
    /// <summary>
    /// Skipped for FAIL and plain matches. For special shapes the key becomes the matched slot with
    /// the greatest row among those not yet ruled out; on a tie the lowest column wins, since the
    /// list is sorted by column and only a strictly greater row replaces the pick. If that slot's
    /// block has a cover or is TNT, the slot is ruled out and the search runs again. Each pass
    /// rules out one more slot, so the recursion ends.
    /// </summary>
    private void FindKeySlot()
    {
        if (_matching_type == MATCHING_TYPE.FAIL) return;
        if (_matching_type == MATCHING_TYPE.DEFAULT) return;
        var matchingSlots = _matchingSlots.OrderBy(t => t.col).ToList();
        //장애물이 아닌 블럭 중에서 가장 아래에 놓인 블럭부터 체크한다
        TileSlot highestNotObstacleSlot = null;
        for (int i = 0; i < matchingSlots.Count; i++)
        {
            var tile = matchingSlots[i];
            if (_hasLayerdObtacleTiles.Contains(tile)) continue;
            if (highestNotObstacleSlot == null)
            {
                highestNotObstacleSlot = tile;
            }
            else if (tile.row > highestNotObstacleSlot.row)
            {
                highestNotObstacleSlot = tile;
            }
        }

        // When every slot has been ruled out, a match made only of TNT keeps its shape with the
        // lowest-column slot as key. Any other match is cancelled to FAIL, which stops ComboCheck
        // before removal.
        if (GameObjectUtil.ISNull(highestNotObstacleSlot))
        {
            //전부 장애물 블럭으로 체크된 경우, 폭탄 매칭을 허용하지 않는다
            if (IsAllTntInMatchingBlocks(matchingSlots))
            {
                _keySlot = matchingSlots[0];
            }
            else
            {
                _matching_type = MATCHING_TYPE.FAIL;
            }

            return;
        }

        var tileBlock = highestNotObstacleSlot.getBlock();
        if (GameObjectUtil.ISNotNull(tileBlock.GetBlockCover()) || tileBlock is BlockTNT)
        {
            CollectionUtil.AddUnique(_hasLayerdObtacleTiles, highestNotObstacleSlot);
            FindKeySlot();
        }
        else
        {
            _keySlot = highestNotObstacleSlot;
        }
    }

    private bool IsAllTntInMatchingBlocks(List<TileSlot> matchingSlots)
    {
        var tntCount = 0;
        foreach (var item in matchingSlots)
        {
            if (item.getBlock() is BlockTNT)
            {
                tntCount++;
            }
        }

        // An empty list counts as all TNT, since 0 equals 0.
        return tntCount == matchingSlots.Count;
    }

    #region GOTO
    // 특수블럭 생성 확인 로직으로. 특수블럭 생성이 되었다면 그 당시  DROP 실행. 아니면 바로 DROP으로 넘어간다.  
    private void GoToMakeSpecialBlock()
    {
        // The slot list is copied, so the next Refresh clearing _matchingSlots does not change the
        // data already sent.
        ObserverData data = new ObserverData();
        data.addParams(new SpecialBlockMakeData
        {
            keySlot = _keySlot,
            matchingSlots = new List<TileSlot>(_matchingSlots),
            colStreak = _colStreak,
            rowStreak = _rowStreak,
            match_type = _matching_type,
            matchingCode = _matchingCode,
            isCombo = true
        });
        Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.SPECIAL_BLOCK_MAKE, data);
    }
    #endregion

    #region 2by2

    /// <summary>
    /// Tries four start slots at offsets (-1,+1), (0,+1), (0,0) and (-1,0) from the given slot, and
    /// checks the slots GetRightUnderClockWiseTile returns for each. Every match is compared
    /// against the given slot.
    /// </summary>
    private bool Is2By2Matching(TileSlot keySlot)
    {
        Coordi[] checkDir = new Coordi[]{
            new Coordi(-1,1),  new Coordi(0,1),
            new Coordi(0,0),   new Coordi(-1,0)
        };

        var isMatching = false;
        List<TileSlot> checkedSlots = new List<TileSlot>();
        List<TileSlot> matchingFx = new List<TileSlot>();
        for (int i = 0; i < checkDir.Length; i++)
        {
            Coordi coor = checkDir[i];
            var col = keySlot.col + coor.col;
            var row = keySlot.row + coor.row;
            var startSlot = _mapDataManager.getTileSlot(col, row);

            if (startSlot == null) continue;

            var rightUnderClockwiredSlots = _mapDataManager.GetRightUnderClockWiseTile(startSlot, matchingFx);
            checkedSlots.Clear();
            CollectionUtil.AddUnique(checkedSlots, keySlot);
            foreach (var item in rightUnderClockwiredSlots)
            {
                if (IsMatching(keySlot, item))
                {
                    CollectionUtil.AddUnique(checkedSlots, item);

                    // The count includes the given slot, and AddUnique stops it counting twice, so
                    // 4 means that slot plus three matching ones.
                    if (checkedSlots.Count >= 4)
                    {
                        isMatching = true;
                        break;
                    }
                }
            }

            if (isMatching)
            {
                // On success the square replaces the working list. At most one matching orthogonal
                // neighbour of a square slot is then appended, because the method returns at the
                // first one it adds.
                _matchingSlots.Clear();
                _matchingSlots.AddRange(checkedSlots);
                for (int sc = 0; sc < _matchingSlots.Count; sc++)
                {
                    var matchingSlot = _matchingSlots[sc];
                    var around4Dir = _mapDataManager.getTileSlot4Dir(matchingSlot);

                    foreach (var slot4Dir in around4Dir)
                    {
                        if (IsMatching(keySlot, slot4Dir))
                        {
                            if (!_matchingSlots.Contains(slot4Dir))
                            {
                                _matchingSlots.Add(slot4Dir);
                                return isMatching;
                            }
                        }
                    }
                }
                return isMatching;
            }
        }

        return isMatching;
    }

    #endregion
    #region 각 라인 체크 : 매칭 리스트 반환

    /// <summary>
    /// Walks left, then right, from (pCol, pRow) while slots match the key, adding the start slot
    /// and each matched slot to the list. It returns the run length including the start, capped at
    /// maxStreak. Example: with two matches to the left, three to the right and a cap of 5, the
    /// left walk reaches 3, the right walk adds two more, and the third right match is not listed.
    /// </summary>
    private int RowLineCheck(int pCol, int pRow, int maxStreak, List<TileSlot> matchingSlot)
    {
        CollectionUtil.AddUnique(matchingSlot, _keySlot);
        var col = pCol - 1;
        var row = pRow;
        var streak = 1;
        var targetSlot = _mapDataManager.getTileSlot(col, row);

        while (IsMatching(_keySlot, targetSlot))
        {
            if (streak >= maxStreak)
            {
                break;
            }
            CollectionUtil.AddUnique(matchingSlot, targetSlot); ;
            col--;
            targetSlot = _mapDataManager.getTileSlot(col, row);
            streak++;
        }

        col = pCol + 1;
        targetSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(_keySlot, targetSlot))
        {
            if (streak >= maxStreak)
            {
                break;
            }
            CollectionUtil.AddUnique(matchingSlot, targetSlot);
            col++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
            streak++;
        }

        return streak;
    }

    /// <summary>
    /// The vertical counterpart of RowLineCheck: walks down in row, then up, comparing each slot
    /// against _keySlot and capping at maxStreak.
    /// </summary>
    private int ColLineCheck(int pCol, int pRow, int maxStreak, List<TileSlot> matchingSlot)
    {
        CollectionUtil.AddUnique(matchingSlot, _keySlot);
        var col = pCol;
        var row = pRow - 1;
        var streak = 1;
        var targetSlot = _mapDataManager.getTileSlot(col, row);

        while (IsMatching(_keySlot, targetSlot))
        {
            if (streak >= maxStreak)
            {
                break;
            }
            CollectionUtil.AddUnique(matchingSlot, targetSlot);
            row--;
            targetSlot = _mapDataManager.getTileSlot(col, row);
            streak++;
        }

        row = _keySlot.row + 1;
        targetSlot = _mapDataManager.getTileSlot(col, row);

        while (IsMatching(_keySlot, targetSlot))
        {
            if (streak >= maxStreak)
            {
                break;
            }
            CollectionUtil.AddUnique(matchingSlot, targetSlot);
            row++;
            targetSlot = _mapDataManager.getTileSlot(col, row);
            streak++;
        }

        return streak;
    }
    #endregion
    #region 매치된 블럭 돌아가며 dissapear 시키기
    private void RemoveMathingBlocks()
    {
        if (_matching_type == MATCHING_TYPE.FAIL) return;
        var hasSplashTileOnBoard = CheckSplashModeAndExpandTiles();

        for (int i = 0; i < _matchingSlots.Count; i++)
        {
            TileSlot targetSlot = _matchingSlots[i];

            // When splash mode is on and any matched slot is connected to a splash tile, every
            // matched slot gets a splash tile.
            if (hasSplashTileOnBoard)
            {
                targetSlot.AddSplashTile();
            }

            // Only plain matches are popped here. Special shapes are left for the special block
            // step, which receives the same slots; their uncovered blocks leave IDLE now, so a
            // block of the shape landing in the same frame does not find it again.
            if (_matching_type == MATCHING_TYPE.DEFAULT)
            {
                targetSlot.OnMatching();
            }
            else if (GameObjectUtil.ISNull(targetSlot.getBlock().GetBlockCover()))
            {
                targetSlot.getBlock().ChangeState(BLOCK_STATE.ON_DAMAGE);
            }
        }
    }

    /// <summary>
    /// Returns true at the first matched slot whose connected tile is a TileSplash, and only in
    /// splash mode.
    /// </summary>
    private bool CheckSplashModeAndExpandTiles()
    {
        if (_inGameDataStorage.IsSpashMode)
        {
            foreach (var slot in _matchingSlots)
            {
                if (slot.GetConnectedTile() is TileSplash)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
    #region 주변 오브젝트 확인
    private void CheckAroundObstacle()
    {
        if (_matching_type == MATCHING_TYPE.FAIL) return;
        // Passes the live matching list, which the next Refresh clears.
        Singleton<MatchingAroundObstacleController>.Instance.Check(_matchingSlots);
    }
    #endregion
    #region 매칭 확인
    /// <summary>
    /// Both slots must exist, and both blocks must be idle and matchable. The second block must
    /// also be within 0.3 units of its slot's position, so a block that is still off its slot does
    /// not match. Codes are read from the slots.
    /// </summary>
    private bool IsMatching(TileSlot aSlot, TileSlot bSlot)
    {
        if (GameObjectUtil.ISNull(aSlot) || GameObjectUtil.ISNull(bSlot)) return false;

        Block aBlock = aSlot.getBlock();
        Block bBlock = bSlot.getBlock();

        if (!CanMatchingBlock(aBlock) || !CanMatchingBlock(bBlock)) return false;
        if (MathUtil.GetDistance(bBlock.transform.position, bSlot.transform.position) > 0.3f) return false;
        return aSlot.Matching_code == bSlot.Matching_code;
    }

    private bool CanMatchingBlock(Block block)
    {
        if (GameObjectUtil.ISNull(block)) return false;
        if (block.IsMatchingBlock == false) return false;
        // Only IDLE blocks match, so blocks already damaged or in another state are skipped by
        // every scan.
        if (block.currentState != BLOCK_STATE.IDLE) return false;
        return true;
    }
    #endregion

    public void LevelFinish()
    {
        // Removes the listeners that LevelStart attached through AddTileSlotEvent.
        foreach (var item in Singleton<MapDataManager>.Instance.GetAllSlots())
        {
            item.RemoveEventListener(BLOCK_EVENT_TYPE.COMBO_CHECK_ON_DROP_ARRIVE, OnBlockArriveDropHandler);
        }
    }
}
