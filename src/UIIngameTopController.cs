/*
 * Top in-game bar. On LevelStart it caches the in-game data store, shows the level number, binds
 * the move counter and starts the goal and score parts. Only the goal part is told about level
 * finish.
 */
using UniRx;
using RalvizoUtil;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIIngameTopController : MonoBehaviour
{
    [SerializeField] private Text txtMove;
    [SerializeField] private Text txtLevel;
    [SerializeField] private UIIngameTopGoal goal;
    [SerializeField] private UIIngameTopScore score;

    private IngameDataStorage _ingameDataStorage;

    private void Start()
    {
    }

    public void LevelStart()
    {
        _ingameDataStorage = Singleton<IngameDataStorage>.Instance;

        SetLevel();
        SetMove();
        SetGoals();
        SetScore();
    }

    public void ShowTween()
    {
        transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutBounce);
    }

   

    private void SetLevel()
    {
        // The label uses the loaded level's gid, for example "Lv12".
        int gid = _ingameDataStorage.loadedLevelData.gid;
        txtLevel.text = "Lv" + gid;
    }

    private void SetMove()
    {
        // Keeps the move label in step with the move count. AddTo ties the subscription to this
        // component's lifetime, so each LevelStart adds one more that lasts until the object is
        // destroyed.
        _ingameDataStorage.moveCount.Subscribe(move => { txtMove.text = move.ToString(); }).AddTo(this);
    }

    private void SetGoals()
    {
        goal.LevelStart();
    }

    private void SetScore()
    {
        score.LevelStart();
    }

    public void LevelFinish()
    {
        goal.LevelFinish();
    }
}
