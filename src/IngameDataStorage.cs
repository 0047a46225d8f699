using System.Collections.Generic;
using UniRx;

/// <summary>
/// Central database class for this level.
/// 해당 게임 씬을 컨트롤 하기 위한 클래스
/// </summary>
public class IngameDataStorage : Singleton<IngameDataStorage>
{

    public LevelData loadedLevelData;

    /// <summary>
    /// move count
    /// </summary>
    public UniRx.ReactiveProperty<int> moveCount = new UniRx.ReactiveProperty<int>(); // 이동수 저장 및 표출

	private int collectGoalCount; // 목표 블록을 모두 획득했는지 판단

    public int moveCountBeforeFinale; // 마지막 이동수 - 게임 성공시 보상때문에 필요

    public int currentGameModeID = GameDefine.TILE_MODE; // dessert 모드 추가 - GameDefine gameMode값과 일치

	public Dictionary<string, int> goalBlocks = new Dictionary<string, int>(); // 목표 블록 코드와 숫자
	public Dictionary<string, int> collectGoals = new Dictionary<string, int>(); // 생성시 목표블럭에 넣어줄 코드와 현재 블록 생성 수

    public LevelResultData levelResultData;

    public int bringDownMaxCount; // 떨어뜨리기 모드. 목표하는 점수에 구슬을 얼마나 채워야하는지를 저장

    public int[] UseStartItems = new int[3]; // 출발시 사용할 아이템 1 ~ 3

    /// <summary>
    /// This flag is static, so it is shared across instances and must be reset by LevelStart for
    /// each level.
    /// </summary>
    public static bool IS_ALREADY_SUCCESS = false;   // 게임이 성공 했는지에 대한 플래그

    public int totalCoin = 0;

    /// <summary>
    /// Move count를 감소시킨다
    /// </summary>
    public void DecreaseMoveCount()
    {
        // The move count is floored at zero, so extra decrements past zero do not go negative.
        moveCount.Value--;
        if( moveCount.Value < 0 )
		{
            moveCount.Value = 0;
        }
    }

    public bool IsSpashMode
    {
        get { return currentGameModeID == GameDefine.SPLASH_MODE; }
    }

    public bool IsTileMode
    {
        get { return currentGameModeID == GameDefine.TILE_MODE; }
    }

    public bool IsBringDownMode
    {
        get { return currentGameModeID == GameDefine.BRING_DOWN_MODE; }
    }

    public void UpdateMoveCountDisplay()
    {
    }

    /// <summary>
    /// 블록의 코드가 골 블록의 정보를 가지고 있다면 true가 된다
    /// </summary>
    /// <param name="code">Code.</param>
    /// <returns>if true, this code is goalBlock</returns>
	public bool IsGoalBlock(string code)
	{
        return goalBlocks.ContainsKey(code);
	}

	public void CollectGoal(string code, bool isDisplayUpdateRightNow = false)
	{
		if (IsGoalBlock(code))
		{
			// This assumes collectGoals already holds the code, which initGoalBlocks ensures for
			// every goal block key; the count is floored at zero.
			collectGoals[code]--;

			if (collectGoals[code] <= 0)
			{
				collectGoals[code] = 0;
			}

            // 전체 골 중 하나라도 달성 못했다면 success flag를 true로 변경하지 않는다
            this.PreCheckLevelSuccess();

			if (isDisplayUpdateRightNow)
			{
				GoalCollectingData _data = default(GoalCollectingData);
				_data.code = code;
				// The display is told to drop by one, the same amount as this single collection.
				_data.decreaseCount = -1;
				SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, _data);
			}
		}
	}

    private void PreCheckLevelSuccess()
    {
        foreach (var entry in this.collectGoals)
        {
            if (entry.Value > 0)
                return;
        }

        IS_ALREADY_SUCCESS = true;
    }

    /// <summary>
    /// Analytics에서 게임이 성공했는지 실패했지 그 정보를 담는다
    /// </summary>
    /// <param name="isSuccess">게임 성공 여부</param>
    public LevelResultData GetResultData(bool isSuccess)
    {

        levelResultData.isSuccess = isSuccess;
        levelResultData.level = loadedLevelData.gid;
        levelResultData.score = Singleton<ScoreManager>.Instance.totalScore.Value;
        levelResultData.move = this.moveCountBeforeFinale;
        levelResultData.addMove = 0;
        levelResultData.item1 = 0;
        levelResultData.item2 = 0;
        levelResultData.item3 = 0;
        levelResultData.item4 = 0;
        levelResultData.item5 = 0;
        levelResultData.resultReason = 0;
        levelResultData.isQuestTest = 0;

        return levelResultData;
    }

    /// <summary>
    /// 게임 씬이 시작되면 가장 먼저 실행, 각종 초기화 과정 수행
    /// 씬에 들어가있는 오브젝트(인게임인터페이스, 컨트롤러등)와 영역에 해당하는 변수들에 게임이 시작할 시점에
    /// 초기화 과정이 필요할 경우 초기화해준다.
    /// </summary>
    public void LevelStart()
    {
		IS_ALREADY_SUCCESS = false; // 게임 시작 플래그 초기화

		collectGoalCount = 0; // 골 카운트 초기화

        // The level data must already be set in HomeStoryGlobalDataStorage before the game scene
        // starts.
        this.loadedLevelData = Singleton<HomeStoryGlobalDataStorage>.Instance.loadLevelData; // 레벨 데이터 불러옴

		moveCount.Value = loadedLevelData.move;

        this.currentGameModeID = loadedLevelData.game_mode; // 게임모드 읽어옴

        // This copies goalBlocks into collectGoals, so goalBlocks must be filled before LevelStart
        // runs. Codes from an earlier level are cleared first.
        initGoalBlocks(); // 골 초가화
    }

    private void JoinItemDatas()
    {
    }

    /// <summary>
    /// 스플래쉬 게임 모드일때, 블럭 팩토리에게 전달할 collectGoal을 설정하기 위한 함수
    /// </summary>
    /// <param name="count">개수</param>
    public void SetSplashGoalCount(int count)
    {
        // The splash code's count is set directly here, not from goalBlocks.
        this.collectGoals[GameDefine.TILE_SPLASH_CODE] = count;
    }

    private void initGoalBlocks()
    {
        this.collectGoals.Clear();
        foreach (string key in this.goalBlocks.Keys)
        {
            this.collectGoals[key] = this.goalBlocks[key];
        }
    }

    private void ParseSpawnBlockCode()
    {
        
    }

}
