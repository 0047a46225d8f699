using System;
using AdService;
using UnityEngine;

/// <summary>
/// The game's face of the rewarded-ad service.
/// </summary>
public class GoogleMobileAdsManager : MonoBehaviour
{
    public void InitAD()
    {
        RewardedAds.Initialize();
    }

    public bool IsReadyRewardAD()
    {
        return RewardedAds.IsReady();
    }

    /// <summary>
    /// Shows a rewarded ad; onResult gets true when it was watched to the reward.
    /// </summary>
    public void RewardADRequest(Action<bool> onResult)
    {
        RewardedAds.Show(rewarded =>
        {
            if (onResult != null) onResult(rewarded);
        });
    }
}
