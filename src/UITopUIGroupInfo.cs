/*
 * Shows the player's life count, coins and cash from DataManager.UserInfo as text, refreshed
 * whenever the object is enabled and whenever UILobbyMain calls UpdateInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NorlaNex.Popup;
using UniRx;

public class UITopUIGroupInfo : MonoBehaviour
{
    [SerializeField]
    Text heartCount;

    [SerializeField]
    Text coinCount;

    [SerializeField]
    Text cashCount;

    private void OnEnable()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        heartCount.text = DataManager.UserInfo.lifeData.life_count.ToString();
        coinCount.text = DataManager.UserInfo.myInfo.coin.ToString();
        cashCount.text = DataManager.UserInfo.myInfo.cash.ToString();
    }

}
