/*
 * Level-clear popup that shows the total coins earned in the level, read from the in-game data
 * store on Start. It can be refreshed through SetCoin.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpLevelSuccess : PopUpForIngame
{
    [SerializeField] private Text txtObtainCoin;

    void Start()
    {
        SetCoin();
    }
    public void SetCoin()
    {
        txtObtainCoin.text = Singleton<IngameDataStorage>.Instance.totalCoin.ToString();
    }

}
