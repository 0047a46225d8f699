/*
 * Keeps the running score in a UniRx ReactiveProperty so subscribers see each change, and copies
 * every new total into the global storage's lastLevelLevelScore.
 */
using UnityEngine;
using UniRx;

public class ScoreManager : Singleton<ScoreManager>
{
    public ReactiveProperty<int> totalScore = new ReactiveProperty<int>();

    /// <summary>
    /// UI에 점수 추가하는 메서드
    /// </summary>
    public void AddScore(int score)
    {
        totalScore.Value += score;
        
        Singleton<HomeStoryGlobalDataStorage>.Instance.lastLevelLevelScore = totalScore.Value;
    }


    public void LevelFinish()
    {
        //점수 내려놓기
        totalScore.Dispose();
    }


    void OnDestroy()
    {
        totalScore.Dispose();
    }
}
