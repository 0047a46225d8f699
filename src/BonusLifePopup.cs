/*
 * Popup that grants five lives, either free within the first 24 hours after registration or after
 * a rewarded ad. Awake shows only the button for the current case. Both handlers check the
 * registration age again, and the ad path ends in RewardADResult, which adds the lives and closes
 * the popup only on a true result.
 */
using UnityEngine;

public class BonusLifePopup : DefaultPopup
{
    public GameObject claimButton;
    public GameObject adRewardButton;

    public override void Awake()
    {
        base.Awake();

        if (Singleton<DataManager>.Instance.HoursSinceRegistered() < 24)
        {
            claimButton.SetActive(true);
            adRewardButton.SetActive(false);  
        }
        else
        {
            claimButton.SetActive(false);
            adRewardButton.SetActive(true);
        }
    }

    public void OnClaimButton()
    {
        Debug.Log("Reward claim button");

        if (Singleton<DataManager>.Instance.HoursSinceRegistered() < 24)
        {
            Singleton<LifeSystem>.Instance.AddLife(5);
        }

        Close();
    }

    public void OnADRewardButton()
    {
        Debug.Log("OnADRewardButton button");

        if (Singleton<DataManager>.Instance.HoursSinceRegistered() < 24)
        {
            Singleton<LifeSystem>.Instance.AddLife(5);
            Close();
            return;
        }

        if (Singleton<GoogleMobileAdsManager>.Instance.IsReadyRewardAD())
        {
            Singleton<GoogleMobileAdsManager>.Instance.RewardADRequest(RewardADResult);
        }
        else
        {
            // With no rewarded ad ready, the result handler is called with true directly, so the
            // lives are granted without an ad being shown.
            RewardADResult(true);
        }
    }

    private void RewardADResult(bool result)
    {
        if(result == false)
        {
            myLog.LogError("광고 보상 획득 실패.");
            return;
        }

        Singleton<LifeSystem>.Instance.AddLife(5);
        Close();
    }
}
