/*
 * Resolves a player's swap of two tiles. If both blocks are special, or either is a UFO, the pair
 * goes to the mix-block path. Otherwise each slot is checked in turn for a line, T or 2x2 match on
 * its Matching_code. A found match removes blocks, hits neighbouring obstacles through
 * MatchingAroundObstacleController, and is passed on to SPECIAL_BLOCK_MAKE. If neither slot
 * matches, a MATCHING_FAIL signal carries the pair back; otherwise one move is spent. Per-check
 * state lives in fields that Check resets, so the two checks run one after the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchingController : MonoBehaviour, IController, IFlowController {

    /// <summary>
    /// Signal name notified with the swapped pair when neither slot matched.
    /// </summary>
    public static string MATCHING_FAIL = "matching_fail";

    MapDataManager _mapDataManager;
    LOGIC_SEQUENCE _logicSequence;
    /// <summary>
    /// Holds the key slot first, then the slots chosen by CheckByOrder. Refresh clears it for each
    /// key slot, and Is2By2Matching may replace its contents.
    /// </summary>
    List<TileSlot> _matchingSlots = new List<TileSlot>();

    private TileSlot _keySlot;

    private IngameDataStorage _inGameDataStorage = null;

    /// <summary>
    /// Reset at the start of execute and raised by RemoveMathingBlocks, so it ends up true if
    /// either swapped slot produced a match.
    /// </summary>
    private bool _IsMatchingSuccess;

    /// <summary>
    /// Line lengths through the key slot, counting the key itself and capped at 5.
    /// </summary>
    private int _colStreak;
    private int _rowStreak;
    private string _matchingCode;
    MATCHING_TYPE _matching_type = MATCHING_TYPE.DEFAULT;

    public LOGIC_SEQUENCE logicSequence { get { return _logicSequence; } }

    public void Init()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
        _inGameDataStorage = Singleton<IngameDataStorage>.Instance;
    }

    public void execute(ObserverData data)
    {
        _IsMatchingSuccess = false;
        
        // Parameter 0 must be a list with the selected slot at index 0 and the swapped-with slot
        // at index 1.
        List<TileSlot> selFlipSlots = data.getParams(0) as List<TileSlot>;
        
        TileSlot selSlot = selFlipSlots[0];
        TileSlot subSlot = selFlipSlots[1];

        // A mix-block pair spends its move inside CheckMixBlock and skips normal matching
        // entirely.
        if (!CheckMixBlock(selSlot, subSlot))
        {
            Check(selSlot);
            Check(subSlot);

            // A failed swap sends MATCHING_FAIL and returns before the move count is touched.
            if (!_IsMatchingSuccess)
            {
                SignalManager<List<TileSlot>>.Notify(MATCHING_FAIL,selFlipSlots);
                return;
            }

            CheckBringDownBlockOnArrive(selSlot,subSlot);
            // One move is spent per swap, even when both slots matched.
            _inGameDataStorage.DecreaseMoveCount();   
        }
    }

    private void CheckBringDownBlockOnArrive(TileSlot firstSlot, TileSlot secondSlot)
    {
        if (Singleton<IngameDataStorage>.Instance.IsBringDownMode)
        {
            // Only one flamingo reacts, and the first slot's block is checked before the second's.
            if (firstSlot.getBlock() is BlockFlamingo)
            {
                (firstSlot.getBlock() as BlockFlamingo).OnDropArrive();
            }
            else if (secondSlot.getBlock() is BlockFlamingo)
            {
                (secondSlot.getBlock() as BlockFlamingo).OnDropArrive();
            }
        }


    }

    private bool CheckMixBlock(TileSlot fSlot, TileSlot sSlot)
    {
        Block sBlock = sSlot.getBlock();
        Block fBlock = fSlot.getBlock();

        // The move is spent before MIX_BLOCK_MAKE runs. Its data holds the second slot's block
        // first, then the first slot's.
        if (IsMixBlockEnable(sBlock, fBlock))
        {
            _inGameDataStorage.DecreaseMoveCount();
            ObserverData data = new ObserverData();
            data.addParams(sBlock);
            data.addParams(fBlock);
            Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.MIX_BLOCK_MAKE,data, false);
            return true;
        }

        return false;
    }

    private bool IsMixBlockEnable(Block selBlock , Block subBlock)
    {
        // Two special blocks can mix, and a UFO on either side is enough on its own.
        if (selBlock is SpecialBlock && subBlock is SpecialBlock)
            return true;

        if ((selBlock is BlockUFO) || (subBlock is BlockUFO))
        {
            return true;
        }
        return false;
    }

    private void Refresh()
    {
        _matchingSlots.Clear();
        // Streaks start at 1 because the key slot counts toward every line.
        _colStreak = 1;
        _rowStreak = 1;
    }

    private void Check(TileSlot targetSlot)
    {
        Refresh();
        _keySlot = targetSlot;
        // The key slot goes in first, because the line walks list only the other slots.
        _matchingSlots.Add(targetSlot);
        _matchingCode = _keySlot.Matching_code;
        
        CheckByOrder();

        // Only a non-FAIL result removes blocks, hits neighbours and requests a special block, in
        // that order.
        if (_matching_type != MATCHING_TYPE.FAIL)
        {
            RemoveMathingBlocks();
            CheckAroundObstacle();
            GoToMakeSpecialBlock();
        }
    }

    private void CheckByOrder()
    {
        List<TileSlot> horTileSlot = new List<TileSlot>();
        List<TileSlot> verTileSlot = new List<TileSlot>();
        int pCol = _keySlot.col;
        int pRow = _keySlot.row;
        // Stays FAIL unless some branch below finds a match.
        _matching_type = MATCHING_TYPE.FAIL;

        // The checks below run in priority order: five in a row, five in a column, both lines at
        // least 3 (T or L), four in a row, four in a column, a 2x2 square, then a plain three. A
        // row of 3 and a column of 3 give M_3_BY_3 with both lines; a row of 4 with a column of 1
        // gives M_4_BY_1 with the row only.
        _rowStreak = RowLineCheck(pCol, pRow, 5, horTileSlot);
        _colStreak = ColLineCheck(pCol, pRow, 5, verTileSlot);

        // 5줄 매칭
        if(_rowStreak >= 5)
        {
            _matching_type = MATCHING_TYPE.M_5_BY_1;
            _matchingSlots.AddRange(horTileSlot);
            return;
        }else if(_colStreak >= 5)
        {
            _matching_type = MATCHING_TYPE.M_1_BY_5;
            _matchingSlots.AddRange(verTileSlot);
            return;
        }
        // T자 매칭
        else if (_rowStreak > 2 && _colStreak > 2)
        {
            _matching_type = MATCHING_TYPE.M_3_BY_3;
            _matchingSlots.AddRange(horTileSlot);
            _matchingSlots.AddRange(verTileSlot);
            return;
        }
        // 4줄 매칭
        else if (_rowStreak >= 4)
        {
            _matching_type = MATCHING_TYPE.M_4_BY_1;
            _matchingSlots.AddRange(horTileSlot);
            return;

        }
        else if (_colStreak >= 4)
        {
            _matching_type = MATCHING_TYPE.M_1_BY_4;
            _matchingSlots.AddRange(verTileSlot);
            return;
        }
        // 2x2 매칭
        else if (Is2By2Matching())
        {
            _matching_type = MATCHING_TYPE.M_2_BY_2;
            // Setting both streaks to 2 keeps the column check below from turning the square into
            // DEFAULT. A 2x2 square that also touches a column of 3 therefore stays M_2_BY_2.
            _rowStreak = 2;
            _colStreak = 2;
        }
        // 3 매치
        else if (_rowStreak > 2)
        {

            _matchingSlots.AddRange(horTileSlot);
            _matching_type = MATCHING_TYPE.DEFAULT;
        }
        // Sits outside the else-if chain. It fires only for a column of 3 when the row is under 3
        // and no 2x2 square was found, because every longer or combined case has already returned.
        if (_colStreak > 2)
        {
            _matching_type = MATCHING_TYPE.DEFAULT;
            _matchingSlots.AddRange(verTileSlot);
        }


    }

    /// <summary>
    /// Walks left and then right from the key, adding matching slots (not the key) to matchingSlot.
    /// Both directions share one streak that stops at maxStreak, and a missing or unmatchable slot
    /// ends each walk. A key at column 3 with matches at columns 1, 2 and 4 returns 4.
    /// </summary>
    private int RowLineCheck(int pCol, int pRow, int maxStreak, List<TileSlot> matchingSlot)
    {
        int tCol = pCol - 1;
        int tRow = pRow;
        int streak = 1;
        TileSlot tSlot = _mapDataManager.getTileSlot(tCol, tRow);

        while (IsMatching(_keySlot, tSlot))
        {
            if (streak >= maxStreak)
                break;

            CollectionUtil.AddUnique<TileSlot>(matchingSlot, tSlot);
            tCol--;
            tSlot = _mapDataManager.getTileSlot(tCol, tRow);
            streak++;
        }

        tCol = pCol + 1;
        tSlot = _mapDataManager.getTileSlot(tCol, tRow);

        while (IsMatching(_keySlot, tSlot))
        {
            if (streak >= maxStreak)
                break;

            CollectionUtil.AddUnique<TileSlot>(matchingSlot, tSlot);
            tCol++;
            tSlot = _mapDataManager.getTileSlot(tCol, tRow);
            streak++;
        }

        return streak;

    }

    /// <summary>
    /// The same walk along the column, toward lower and then higher row indexes, with the cap fixed
    /// at 5.
    /// </summary>
    private int ColLineCheck(int pCol, int pRow, int maxStreak, List<TileSlot> matchingSlot)
    {
        int tCol = pCol;
        int tRow = pRow - 1;
        int streak = 1;
        TileSlot tSlot = _mapDataManager.getTileSlot(tCol, tRow);

        while (IsMatching(_keySlot, tSlot) )
        {
            if (streak >= 5)
                break; 
            CollectionUtil.AddUnique<TileSlot>(matchingSlot, tSlot);
            tRow--;
            tSlot = _mapDataManager.getTileSlot(tCol, tRow);
            streak++;
        }

        tRow = _keySlot.row +1;
        tSlot = _mapDataManager.getTileSlot(tCol, tRow);

        while (IsMatching(_keySlot, tSlot))
        {
            if (streak >= 5)
                break;
            
            CollectionUtil.AddUnique<TileSlot>(matchingSlot, tSlot);
            tRow++;
            tSlot = _mapDataManager.getTileSlot(tCol, tRow);
            streak++;
        }

        return streak;
    }

    private void GoToMakeSpecialBlock()
    {
        ObserverData data = new ObserverData();
        SpecialBlockMakeData makeData = new SpecialBlockMakeData() {
                keySlot = _keySlot,
                matchingSlots = _matchingSlots,
                colStreak = _colStreak,
                rowStreak = _rowStreak,
                match_type = _matching_type,
                matchingCode = _matchingCode,
                isCombo = false
        };

        data.addParams(makeData);
        Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.SPECIAL_BLOCK_MAKE,data, false);
    }

    private bool Is2By2Matching()
    {
        // Each of these four offsets from the key gives a starting tile, and the tiles
        // GetRightUnderClockWiseTile returns for it are scanned for blocks matching the key.
        Coordi[] dir = new Coordi[4] {
            new Coordi(-1,1),
            new Coordi(0, 1),
            new Coordi(0, 0),
            new Coordi(-1, 0)
        };

        bool result = false;
        List<TileSlot> tagSlots = new List<TileSlot>();
        List<TileSlot> tagCheckedSlots = new List<TileSlot>();
        tagSlots.Add(_keySlot);

        for (int i = 0; i < dir.Length; i++)
        {
            Coordi comp_dir = dir[i];

            int comp_tCol = _keySlot.col + comp_dir.col;
            int comp_tRow = _keySlot.row + comp_dir.row;

            TileSlot tSlot = _mapDataManager.getTileSlot(comp_tCol, comp_tRow);
            // Offsets that have no tile are skipped.
            if (tSlot == null) continue;

            List<TileSlot> foundSlots = _mapDataManager.GetRightUnderClockWiseTile(tSlot, tagCheckedSlots);
            tagSlots.Clear();
            // Each offset starts over with only the key, so slots found from different offsets
            // never combine.
            CollectionUtil.AddUnique<TileSlot>(tagSlots, _keySlot);

            foreach (var slot in foundSlots)
            {
               
                if (IsMatching(_keySlot, slot))
                {
                    CollectionUtil.AddUnique<TileSlot>(tagSlots,slot);
                    // Four matching slots, key included, make the square; the first offset that
                    // reaches four wins.
                    if (tagSlots.Count >= 4)
                    {
                        result = true;
                        break;
                    }
                }
            }

            if (result)
            {
                _matchingSlots.Clear();
                _matchingSlots.AddRange(tagSlots);

                //2x2에서 플레이어가 가로,세로방향에 있는 블록과 함께 매칭한 경우, 경우에 따라서는 이번 턴에 잡블록 삭제가 되는 경우가 있어
                //주변 타일만 검사해서 추가한다
                for (int k = 0; k < tagSlots.Count; k++)
                {
                    // The loop bound is the square's size, so only the four square slots are
                    // expanded; neighbours appended here are not scanned in turn.
                    TileSlot compTile = _matchingSlots[k];
                    foreach (TileSlot m4Tile in _mapDataManager.getTileSlot4Dir(compTile))
                    {
                        if (IsMatching(_keySlot, m4Tile))
                        {
                            CollectionUtil.AddUnique<TileSlot>(_matchingSlots, m4Tile);
                        }
                    }

                }

                return result;
            }
        }

        return false;

    }

    private void RemoveMathingBlocks()
    {
        // Splash is decided once per match: if any matched slot sits on a TileSplash, every
        // matched slot gets a splash tile.
        bool isSplashMode = CheckSplashModeAndExpandTiles();

        foreach (TileSlot matchedSlot in _matchingSlots)
        {
            if (isSplashMode)
            {
                matchedSlot.AddSplashTile();
            }

            // OnMatching is called here only for DEFAULT matches.
            if (_matching_type == MATCHING_TYPE.DEFAULT)
            {
                matchedSlot.OnMatching();
            }
        }

        NotifyCreateFlamingo();

        if (!_IsMatchingSuccess)
            _IsMatchingSuccess = true;
    }

    private void NotifyCreateFlamingo()
    {
        if (Singleton<IngameDataStorage>.Instance.IsBringDownMode)
        {
            // LEFT_FLAMINGO_COUNT is static and shared; each match in bring-down mode uses one
            // flamingo while any remain.
            if (TurnCompleteController.LEFT_FLAMINGO_COUNT > 0)
            {
                TurnCompleteController.LEFT_FLAMINGO_COUNT--;
                // Random.Range with int bounds excludes the upper bound, so the index is always
                // valid. The list always holds at least the key slot, so it is never empty.
                int randomnIndex = Random.Range(0, _matchingSlots.Count);
                int flamingoCol = _matchingSlots[randomnIndex].col;
                SignalManager<int>.Notify(BlockSpawner.SIGNAL_START_CREATE_FLAMINGO, flamingoCol);
            }
        }
    }

    private bool CheckSplashModeAndExpandTiles()
    {
        if (_inGameDataStorage.IsSpashMode)
        {
            for (int i = 0; i < _matchingSlots.Count; i++)
            {
                // Returns true at the first matched slot whose connected tile is a TileSplash.
                if (_matchingSlots[i].GetConnectedTile() is TileSplash)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void CheckAroundObstacle()
    {
        Singleton<MatchingAroundObstacleController>.Instance.Check(_matchingSlots);
    }

    private bool IsMatching(TileSlot aSlot, TileSlot bSlot)
    {
        if (GameObjectUtil.ISNull(aSlot) || GameObjectUtil.ISNull(bSlot))
            return false;

        Block aBlock = aSlot.getBlock();
        Block bBlock = bSlot.getBlock();

        if(!CanMatchingBlock(aBlock) || !CanMatchingBlock(bBlock))
            return false;

        // Compares the slots' Matching_code only once both blocks exist, are matching blocks and
        // are IDLE, so a busy block breaks a line.
        return (aSlot.Matching_code == bSlot.Matching_code);
    }

    private bool CanMatchingBlock(Block block)
    {
        if (GameObjectUtil.ISNull(block))
            return false;

        if(!block.IsMatchingBlock)
            return false;

        if(block.currentState!=BLOCK_STATE.IDLE)
            return false;

        return true;
    }

    public void LevelStart()
    {
    }

    public void LevelFinish()
    {
    }
}
