/*
 * Full-screen reward popup that starts at zero scale and grows to full size over one second before
 * running the base in-animation. On claim it grants unlimited life and coins, then closes.
 */
using DG.Tweening;
using NorlaNex.Popup;
using UnityEngine;

public class EpisodeRewardPopup : FullScreenPopup
{
    public override void Awake()
    {
        base.Awake();

        startPos = Vector3.zero;
        transform.localScale = Vector3.zero;
    }

    public override void PlayPopupInAnimation()
    {
        transform
            .DOScale(1f, 1f)
            .OnComplete(() =>
            {
                base.PlayPopupInAnimation();
            });
    }

    protected override void PlayedIn()
    {
    }

    public void OnClaimButton()
    {
        Debug.Log("Reward claim button");
        Singleton<LifeSystem>.Instance.AddUnlimitedLife(3600);
        DataManager.UserInfo.EarnCoin(100);
        Close();
    }


}
