using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Storage class for loadedLevel.
/// This data is connectors between HomeStory and game.
/// 스토리 맵 씬과 게임 씬 사이에서 정보를 교환하기 위한 클래스
/// </summary>
public class HomeStoryGlobalDataStorage : Singleton<HomeStoryGlobalDataStorage>
{
	/// <summary>
	/// This singleton survives the scene change and carries level choice, start items and last
	/// results between the story map and the game scene.
	/// </summary>
	public bool OnceIngameInit = false;
	
	public LevelData loadLevelData; // 게임 씬에서 읽어야할 레벨 정보를 저장하고 있는 클래스

	public Dictionary<string, LevelData> levels = new Dictionary<string, LevelData>();

	/// 사용될 특수 아이템들을 저장하는 변수 - 게임 씬 진입 시 UseSpecialItem 함수 호출을 통해서 저장됨
	public List<int> levelStartItems = new List<int>();

	/// 최근 레벨 달성 별개수를 저장하는 변수 - 게임 성공 후 연출을 위해서 저장됨
	public int lastLevelTrophy;

	/// 최근 레벨 달성 점수를 저장하는 변수 - 게임 성공 후 연출을 위해서 저장됨
	public int lastLevelLevelScore;

    private string path = string.Empty;
}
