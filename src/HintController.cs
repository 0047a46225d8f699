/*
 * Finds a swap the player could make and pulses the blocks it would match, after four seconds
 * without input. A repeating "Hint" timer fires CheckHint each time it runs out. For each pair of
 * neighbouring slots, Check swaps the blocks in the map data, scores the result with
 * MatchingCheck, and swaps them back. Each match found is stored under a priority key in
 * _allHintEnableSlots. GetHintTargets takes a random group from the best key, and PlayHintEffect
 * scales those blocks with DOTween. Init must run before any check, because the map manager is
 * only fetched there; LevelStart must run before StartTimer.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HintController : MonoBehaviour, IController
{
    /// <summary>
    /// Every TimeManager call here uses this one key, so registering, restarting, pausing and
    /// removing all act on the same timer.
    /// </summary>
    private const string HINT_TIMER_NAME = "Hint";
    private const float HINT_TIME_DURATION = 4f;

    // Check Order
    private const int MIX = 0;
    private const int WILD = 1;
    private const int TNT = 2;
    private const int ROCKET = 3;
    private const int BOOMERANG = 4;
    private const int BASIC = 5;
    /// <summary>
    /// The key values also set the priority that GetHintTargets uses: a lower value wins, and
    /// LENGTH bounds that loop. So any 5-in-a-line (WILD) beats every 3-in-a-line (BASIC).
    /// </summary>
    private const int LENGTH = 6;

    /// <summary>
    /// Only used to hide the touch effect while a hint plays.
    /// </summary>
    [SerializeField]
    private InputController _inputController;
    private MapDataManager _mapDataManager;

    /// <summary>
    /// Holds each priority key against the block groups found for it. A key is only present once it
    /// has at least one group, and the whole map is cleared at the start of every Check.
    /// </summary>
    private Dictionary<int, List<List<Block>>> _allHintEnableSlots = new Dictionary<int, List<List<Block>>>();
    /// <summary>
    /// These lists are reused by every MatchingCheck call and cleared each time. Anything stored is
    /// first copied into a new list so a later Clear does not erase it.
    /// </summary>
    private List<Block> _rowCheckList = new List<Block>();
    private List<Block> _colCheckList = new List<Block>();

    // 2*2 매칭 체크용 타일 목록
    private List<TileSlot> checkedTileFor2by2 = new List<TileSlot>();

    // 힌트 이펙트 개체
    private List<GameObject> _hintEffects = new List<GameObject>();

    // 힌트 펄스 시퀀스
    private List<Sequence> _hintSequences = new List<Sequence>();

    // 커맨드를 문자열 연결하기 위한 유틸리티
    private StringBuilder _triggerBuilder = new StringBuilder();

    /// <summary>
    /// Registers the hint timer and its tick callback for the level; LevelFinish undoes both in
    /// reverse order.
    /// </summary>
    public void LevelStart()
    {
        TimeManager.Add(HINT_TIMER_NAME, HINT_TIME_DURATION, 1f);
        TimeManager.AddTickListener(HINT_TIMER_NAME, OnTimerTick);
    }

    /// <summary>
    /// 레벨 단위로 스테이지가 끝날때
    /// </summary>
    public void LevelFinish()
    {
        TimeManager.RemoveTickListener(HINT_TIMER_NAME, OnTimerTick);
        TimeManager.Remove(HINT_TIMER_NAME);
    }

    public void Init()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;
    }

    /// <summary>
    /// Resets the timer to the full four seconds before starting it, so every countdown is complete
    /// even if the previous run was paused midway.
    /// </summary>
    public void StartTimer()
    {
        TimeManager.RefreshTime(HINT_TIMER_NAME, HINT_TIME_DURATION);
        TimeManager.Start(HINT_TIMER_NAME);
    }

    private void OnTimerTick(float time)
    {
        // The tick callback fires as the time falls, but hints are only checked once it reaches
        // zero. The timer is then restarted, so while nothing calls StopTimer a hint repeats every
        // four seconds.
        if (time <= 0)
        {
            CheckHint();

            // Start Timer
            StartTimer();
        }
    }

    /// <summary>
    /// Pausing alone would leave the blocks pulsing, so the running effects are also cut short
    /// here.
    /// </summary>
    public void StopTimer()
    {
        TimeManager.Pause(HINT_TIMER_NAME);
        RemoveHintEffect();
    }

    #region Check All Matching
    private void CheckHint()
    {
        Debug.Log("힌트를 찾으시오");
        Check();
        // When Check finds no possible match the dictionary is empty, and nothing plays. This also
        // guarantees GetHintTargets returns a group rather than null.
        if (_allHintEnableSlots.Count != 0)
        {
            List<Block> hintTargets = GetHintTargets();
            PlayHintEffect(hintTargets);
        }
    }

    /// <summary>
    /// 모든 슬롯들의 잠재적 매칭 목록을 조사한다. 
    /// </summary>
    private bool Check()
    {
        _allHintEnableSlots.Clear();

        // Rows run from the largest index down to the smallest, and columns from CURRENT_MIN_COL
        // to the computed bound. Each slot is paired with its column+1 and row-1 neighbours, so
        // every adjacent pair in the scanned area is tried once in each direction.
        var minRowIndex = GameDefine.CURRENT_MIN_ROW;

        var maxColIndex = GameDefine.CURRENT_MIN_COL + GameDefine.CURRENT_MAX_COL;

        for (int row = GameDefine.CURRENT_MAX_ROW; row >= minRowIndex; row--)
        {
            for (int col = GameDefine.CURRENT_MIN_COL; col <= maxColIndex; col++)
            {
                CheckLeftRight(col, row);
                CheckUpDown(col, row);
            }
        }

        return true;
    }

    private void CheckLeftRight(int col, int row)
    {
        // Either slot may be null at the board edge; every predicate used below rejects null or
        // empty slots first.
        var targetSlot = _mapDataManager.getTileSlot(col, row);
        var rightSlot = _mapDataManager.getTileSlot(col + 1, row);

        // Two swappable special blocks side by side always combine, so the pair is recorded as a
        // MIX hint and no normal match check is needed.
        if (CheckMixBlocks(targetSlot, rightSlot))
            return;

        if (IsSwapEnable(targetSlot, rightSlot))
        {
            // The swap only changes which block each slot holds in the data, with nothing moved on
            // screen. MatchingCheck then sees the board as it would be after the move. The second
            // SwapData restores the board, so it must run even when nothing matched.
            SwapData(targetSlot, rightSlot);

            // Both slots are scored, because the move can form a line around either block.
            MatchingCheck(targetSlot);
            MatchingCheck(rightSlot);

            SwapData(targetSlot, rightSlot);
        }
    }

    private bool CheckMixBlocks(TileSlot currentSlot, TileSlot compareSlot)
    {
        if (IsTheSwapEnableSpecial(currentSlot) && IsTheSwapEnableSpecial(compareSlot))
        {
            var block1 = currentSlot.getBlock();
            var block2 = compareSlot.getBlock();

            AddHintTargets(MIX, new List<Block>() { block1, block2 });

            return true;
        }
        return false;
    }

    private void CheckUpDown(int col, int row)
    {
        var currentSlot = _mapDataManager.getTileSlot(col, row);
        // This pairs the slot with the one at row-1, the vertical twin of the check done in
        // CheckLeftRight.
        var upperSlot = _mapDataManager.getTileSlot(col, row - 1);

        if (CheckMixBlocks(currentSlot, upperSlot))
            return;

        if (IsSwapEnable(currentSlot, upperSlot))
        {
            SwapData(currentSlot, upperSlot);

            MatchingCheck(currentSlot);
            MatchingCheck(upperSlot);

            SwapData(currentSlot, upperSlot);
        }
    }
    private void SwapData(TileSlot fTile, TileSlot sTile)
    {
        var fBlock = fTile.getBlock();
        var sBlock = sTile.getBlock();

        // Both blocks are detached before either is reattached, so neither slot ever holds two
        // blocks. Calling this twice with the same slots returns the board to how it was.
        fTile.disconnectBlock();
        sTile.disconnectBlock();
        fTile.connectBlock(sBlock);
        sTile.connectBlock(fBlock);
    }
    #endregion

    #region Main
    /// <summary>
    /// Scores the block now sitting in fTile after the trial swap, adding at most one hint group.
    /// Only the first matching case in this chain is recorded.
    /// </summary>
    private void MatchingCheck(TileSlot fTile)
    {
        // Slots that are empty, or hold a block that cannot fall, or that is neither a matching
        // nor a special block, produce no hint.
        if (IsHintEnable(fTile) == false)
        {
            return;
        }

        _rowCheckList.Clear();
        _colCheckList.Clear();

        // 행과 열 방향의 연속 매칭 수 확인
        int rowMaxStreak = RowLineCheck(fTile, 3, _rowCheckList);
        // Both counts include the key block itself, so a lone block gives 1 in each direction.
        int colMaxStreak = ColLineCheck(fTile, 3, _colCheckList);

        // A fresh list for each hint, so the group stored in the dictionary does not share storage
        // with the reused check lists.
        List<Block> hintEnableBlocks = new List<Block>();
        //행과 열의 체크값 중 가장 많은 매칭값에 따라 경우를 분리
        if (rowMaxStreak >= 5)//5개 이상이면 폭탄
        {
            // With five or more in a line, only the row's blocks are shown, even if the column
            // also matches.
            hintEnableBlocks.AddRange(_rowCheckList);
            AddHintTargets(WILD, hintEnableBlocks);
        }
        else if (colMaxStreak >= 5)//5개 이상이면 폭탄 
        {
            hintEnableBlocks.AddRange(_colCheckList);
            AddHintTargets(WILD, hintEnableBlocks);
        }
        //TNT check (행,열 3-streak+)
        else if (Check3By3(_rowCheckList, _colCheckList))
        {
            // Row and column both reach three, which is an L or T shape such as a row of 3 and a
            // column of 3. Both lists start with the key block, so it appears twice in this group.
            hintEnableBlocks.AddRange(_rowCheckList);
            hintEnableBlocks.AddRange(_colCheckList);
            AddHintTargets(TNT, hintEnableBlocks);
        }
        else if (rowMaxStreak >= 4)
        {
            hintEnableBlocks.AddRange(_rowCheckList);
            AddHintTargets(ROCKET, hintEnableBlocks);
        }
        else if (colMaxStreak >= 4)
        {
            hintEnableBlocks.AddRange(_colCheckList);
            AddHintTargets(ROCKET, hintEnableBlocks);
        }
        else if (Is2By2Matching(fTile))
        {
            // Is2By2Matching has just refilled this shared list with the square of slots and
            // possibly one neighbour, so their blocks make up the group.
            foreach (var fourChecker in checkedTileFor2by2)
            {
                var block = fourChecker.getBlock();
                hintEnableBlocks.Add(block);
            }

            AddHintTargets(BOOMERANG, hintEnableBlocks);
        }
        else if (rowMaxStreak > 2)
        {
            // A plain three in a line: streak 3 passes this ">2" test but not the ">=4" tests
            // above.
            hintEnableBlocks.AddRange(_rowCheckList);
            AddHintTargets(BASIC, hintEnableBlocks);
        }
        else if (colMaxStreak > 2)
        {
            hintEnableBlocks.AddRange(_colCheckList);
            AddHintTargets(BASIC, hintEnableBlocks);
        }
    }

    /// <summary>
    /// 가로줄 체크 함수, 기준 슬롯의 좌우로 연속 매칭되는 블록을 모은다.
    /// </summary>
    /// <param name="keySlot"></param>
    private int RowLineCheck(TileSlot keySlot, int maxStreak, List<Block> result)
    {
        // Walks left from the key slot while neighbours share its matching code, then right.
        // Blocks are collected into result. Example: codes A A [A] A B in a row give streak 4,
        // with the key and three neighbours in result.
        int col = keySlot.col - 1;
        int row = keySlot.row;

        int streak = 1;
        result.Add(keySlot.getBlock());

        // The walk stops at the first slot IsMatching rejects: a null slot off the board, an empty
        // slot, a non-matching block, or a different code.
        TileSlot checkSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(keySlot, checkSlot))
        {
            col -= 1;
            result.Add(checkSlot.getBlock());

            checkSlot = _mapDataManager.getTileSlot(col, row);
            streak += 1;
        }

        col = keySlot.col + 1;
        checkSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(keySlot, checkSlot))
        {
            col += 1;
            result.Add(checkSlot.getBlock());

            checkSlot = _mapDataManager.getTileSlot(col, row);
            streak += 1;
        }

        return streak;
    }

    /// <summary>
    /// 세로줄 체크 함수, 기준 슬롯의 위아래로 연속 매칭되는 블록을 모은다.
    /// </summary>
    /// <param name="keySlot"></param>
    private int ColLineCheck(TileSlot keySlot, int maxStreak, List<Block> result)
    {
        // Same walk as RowLineCheck, along the column: first toward row-1, then toward row+1.
        int col = keySlot.col;
        int row = keySlot.row - 1;

        int streak = 1;
        result.Add(keySlot.getBlock());

        TileSlot checkSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(keySlot, checkSlot))
        {
            row -= 1;
            result.Add(checkSlot.getBlock());

            checkSlot = _mapDataManager.getTileSlot(col, row);
            streak += 1;
        }

        row = keySlot.row + 1;
        checkSlot = _mapDataManager.getTileSlot(col, row);
        while (IsMatching(keySlot, checkSlot))
        {
            row += 1;
            result.Add(checkSlot.getBlock());

            checkSlot = _mapDataManager.getTileSlot(col, row);
            streak += 1;
        }

        return streak;
    }
    #endregion
    #region 매칭 조건 체크

    private bool IsHintEnable(TileSlot slot)
    {
        if (GameObjectUtil.ISNull(slot) || slot.IsEmpty())
        {
            return false;
        }

        var block = slot.getBlock();

        // Special blocks count as hint sources here even when not matching blocks. Their line
        // walks still go through IsMatching, which requires IsMatchingBlock.
        return block.IsDropEnableBlock && (block.IsMatchingBlock || block is SpecialBlock);
    }

    /// <summary>
    /// Both slots must hold droppable matching blocks; a pair of two specials is handled by
    /// CheckMixBlocks before this runs.
    /// </summary>
    private bool IsSwapEnable(TileSlot a, TileSlot b)
    {
        return IsTheSwapEnable(a) && IsTheSwapEnable(b);
    }
    private bool IsTheSwapEnableSpecial(TileSlot target)
    {
        if (GameObjectUtil.ISNull(target) || target.IsEmpty())
        {
            return false;
        }

        var block = target.getBlock();

        // A special block that cannot drop does not count toward a MIX hint.
        if (!(block is SpecialBlock) || !block.IsDropEnableBlock)
        {
            return false;
        }

        return true;
    }
    private bool IsTheSwapEnable(TileSlot target)
    {
        if (GameObjectUtil.ISNull(target) || target.IsEmpty())
        {
            return false;
        }

        var block = target.getBlock();

        if (!block.IsDropEnableBlock || !block.IsMatchingBlock)
        {
            return false;
        }

        return true;
    }

    private bool Is2By2Matching(TileSlot keySlot)
    {
        // The key code is read after the trial swap, so it is the code of the block that moved
        // into keySlot.
        var keyCode = keySlot.Matching_code;

        // The four corner layouts are tried in a fixed order: below-right, above-right,
        // below-left, above-left. Each MapDataManager call refills the shared checkedTileFor2by2
        // list, and the first layout that matches ends the search with the list left in that
        // state.
        _mapDataManager.GetRightUnderClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(checkedTileFor2by2, keySlot, keyCode))
        {
            return true;
        }

        _mapDataManager.GetRightTopClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(checkedTileFor2by2, keySlot, keyCode))
        {
            return true;
        }

        _mapDataManager.GetLeftUnderClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(checkedTileFor2by2, keySlot, keyCode))
        {
            return true;
        }

        _mapDataManager.GetLeftTopClockWiseTile(keySlot, checkedTileFor2by2);
        if (LoopFor2By2Matching(checkedTileFor2by2, keySlot, keyCode))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 주어진 리스트안에서 기준 슬롯과 동일한 코드로 매칭되는 타일을 lookUp 한다.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="keySlot"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    private bool LoopFor2By2Matching(List<TileSlot> list, TileSlot keySlot, string code)
    {
        // 기준 슬롯을 포함한 매칭 개수
        int matchCount = 1;

        // true = 2X2 Matching 성공
        bool isMatching = false;

        // The key slot is skipped, so matchCount reaches 4 only when three other slots in the list
        // share the key's code. For a full 2x2 square that means all four cells.
        foreach (var pSlot in list)
        {
            // Matching Check
            if (!pSlot.Equals(keySlot) && IsMatching(pSlot, code))
            {
                matchCount++;

                if (matchCount >= 4)
                {
                    isMatching = true;
                }
            }
        }

        // 2by2 가 매칭되면 인접한 4방향에서 추가로 매칭되는 슬롯을 찾는다.
        if (isMatching)
        {
            // After a square is found, at most one extra neighbouring slot with the key's code is
            // added to the list, and the method then returns at once.
            for (int i = 0; i < list.Count; i++)
            {
                var lSlot = list[i];

                // getTileSlot4Dir yields a slot's four neighbours, and each is compared with the
                // key slot. The Contains test keeps square cells from being added again.
                var targets = _mapDataManager.getTileSlot4Dir(lSlot);

                foreach (var target in targets)
                {
                    // 기준 슬롯과 매칭되고 아직 리스트에 없는 슬롯
                    if (IsMatching(keySlot, target) && list.Contains(target) == false)
                    {
                        list.Add(target);
                        return isMatching;
                    }
                }
            }
        }

        return isMatching;
    }

    private bool Check3By3(List<Block> rowMatchings, List<Block> colMatchings)
    {
        int rCount = rowMatchings.Count;
        int cCount = colMatchings.Count;

        var list = new List<TileSlot>(3);

        // Counts include the key block, so more than 2 in each list means at least a 3-long row
        // and a 3-long column crossing at the key.
        if (rCount > 2 && cCount > 2)
        {
            return true;
        }

        return false;
    }

    private bool IsMatching(TileSlot aSlot, TileSlot bSlot)
    {
        // Either slot may come from outside the board, so null and empty are ruled out before any
        // block is read.
        if (GameObjectUtil.ISNull(aSlot) || aSlot.IsEmpty() || GameObjectUtil.ISNull(bSlot) || bSlot.IsEmpty())
        {
            return false;
        }

        var aBlock = aSlot.getBlock();
        var bBlock = bSlot.getBlock();

        if (!CanMatchingBlock(aBlock) || !CanMatchingBlock(bBlock))
        {
            return false;
        }

        // Codes are compared with the string operator, so two slots match only on identical text.
        return aSlot.Matching_code == bSlot.Matching_code;
    }

    private bool IsMatching(TileSlot checkSlot, string bCode)
    {
        // Null or empty codes never match, so a slot with no code cannot join a 2x2 group.
        if (GameObjectUtil.ISNull(checkSlot) || string.IsNullOrEmpty(checkSlot.Matching_code))
        {
            return false;
        }

        var block = checkSlot.getBlock();
        if (!CanMatchingBlock(block))
        {
            return false;
        }

        return checkSlot.Matching_code.Equals(bCode, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// Used by both IsMatching overloads: special blocks that are not matching blocks never extend
    /// a line or a square.
    /// </summary>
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

    #region 힌트 애니메이션 및 목표

    private List<Block> GetHintTargets()
    {
        // [MIX->...->BASIC] 우선 순위 순서로 확인
        for (int i = 0; i < LENGTH; i++)
        {
            // Keys are scanned from MIX up to BASIC, and the first key present wins. Among its
            // groups one is picked uniformly, since the int Random.Range excludes its upper bound.
            // Example: with two TNT groups and five BASIC groups, one of the two TNT groups is
            // returned.
            List<List<Block>> combinations;

            // 매칭 가능한 원소가 있으면 그 중 하나를 받음
            if (_allHintEnableSlots.TryGetValue(i, out combinations))
            {
                // 무작위 선택해 리턴
                int idx = Random.Range(0, combinations.Count);
                return combinations[idx];
            }
        }

        return null;
    }
    private void AddHintTargets(int key, List<Block> targets)
    {
        // The list for a key is created on its first use, so later hits in the same Check are
        // added to it.
        if (!_allHintEnableSlots.ContainsKey(key))
        {
            _allHintEnableSlots[key] = new List<List<Block>>();
        }

        _allHintEnableSlots[key].Add(targets);
    }


    private void PlayHintEffect(List<Block> hintTargets)
    {
        // The touch effect is hidden so it does not overlap the pulse.
        _inputController.HideTouchEffect();

        // Both lists are emptied here without returning or killing their contents; only
        // RemoveHintEffect does that.
        _hintEffects.Clear();
        _hintSequences.Clear();

        foreach (var hintTarget in hintTargets)
        {
            Sequence seq = DOTween.Sequence();

            // Each block pulses twice, 0.2 s per step, for 0.8 s in total. z stays at 1, so only
            // the 2D size changes.
            seq.Append(hintTarget.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.2f));
            seq.Append(hintTarget.transform.DOScale(new Vector3(1, 1, 1), 0.2f));
            seq.Append(hintTarget.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 0.2f));
            seq.Append(hintTarget.transform.DOScale(new Vector3(1, 1, 1), 0.2f));
            _hintSequences.Add(seq);
        }
    }

    /// <summary>
    /// EffectFactory 와 매칭되어야 정상 동작 한다.
    /// </summary>
    private void RemoveHintEffect()
    {
        // Each stored effect object goes back to the pool through ReturnEffect.
        EffectFactory effFactory = Singleton<EffectFactory>.Instance;

        foreach (var target in _hintEffects)
        {
            effFactory.ReturnEffect(target);
        }

        _hintEffects.Clear();

        // A pulse cut short is completed, so its block is back at full size.
        foreach (var seq in _hintSequences)
        {
            seq.Kill(true);
        }

        _hintSequences.Clear();
    }

    private string GetTrigger(Block block)
    {
        _triggerBuilder.Remove(0, _triggerBuilder.Length);
        _triggerBuilder.Append("Hint_");

        if (block is BlockRocket)
        {
            if ((block as BlockRocket).GetDirection() == BLOCK_ROCKET_DIRECTION.COL)
            {
                _triggerBuilder.Append("R0_");
            }
            else
            {
                _triggerBuilder.Append("R1_");
            }
        }
        else if (block is BlockTNT)
        {
            _triggerBuilder.Append("T_");
        }
        else if (block is BlockBoomerang)
        {
            _triggerBuilder.Append("B_");
        }
        else if (block is BlockUFO)
        {
            _triggerBuilder.Append("W_b");
            return _triggerBuilder.ToString();
        }

        _triggerBuilder.Append(block.Matching_Code);

        return _triggerBuilder.ToString();
    }
    #endregion
}
