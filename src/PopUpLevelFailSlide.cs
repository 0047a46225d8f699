/*
 * Level-fail popup that sells more moves for 30 jewels. Awake hides every goal widget, then shows
 * the one matching the goal count (one goal uses _uiGoals[0]). BuyMove spends the jewels only if
 * the balance covers them, then marks the purchase and closes with IsBuy true.
 */
using NorlaNex;
using UnityEngine;
using UnityEngine.UI;

public class PopUpLevelFailSlide : PopUpForIngame
{
    [SerializeField] UIGoalItem[] _uiGoals;
    public bool IsBuy = false;

    const int price = 30;

    public override void Awake()
    {
        Refresh();

        base.Awake();

        int count = Singleton<IngameDataStorage>.Instance.collectGoals.Count;

        // collectGoals must hold between 1 and _uiGoals.Length goals for this index to be in
        // range.
        var uiGoal = _uiGoals[count - 1];
        uiGoal.gameObject.SetActive(true);
        uiGoal.LevelStart();
    }
    private void OnEnable()
    {
    }

    public void BuyMove()
    {
        if (Singleton<PaymentManager>.Instance.CheckJewel(price))
        {
            Singleton<PaymentManager>.Instance.SpendJewel(price);
            DataManager.UserInfo.statisticInfo.boughtMove = 1;
            IsBuy = true;
            Close();
        }
    }

    void Refresh()
    {
        for (int i = 0; i < _uiGoals.Length; i++)
        {
            _uiGoals[i].gameObject.SetActive(false);
        }
        IsBuy = false;
    }
}
