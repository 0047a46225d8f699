/*
 * An obstacle that stays on the board when hit: each match beside it, direct hit or item hit hides
 * its icon and plays a toaster effect on itself for 1.117 seconds. Just before that effect ends,
 * if its goal code is an active goal, it counts the goal and flies a second effect along a Bezier
 * curve toward the goal icon. When that effect lands, a signal tells the goal display to update.
 */
using System;
using UniRx;
using UnityEngine;

public class BlockToaster : BlockObstacle, IMatchingAroundObs {

    public override void OnDamageByItem(HardItemController controller)
    {
        OnDamageBy(null);
    }

    public override void OnDamageBy(Block block)
    {
        PlayDamageEffect();
    }

    private void PlayDamageEffect()
    {
        this.HideIcon();
        var effect = EffectFactory.Instance.GetEffectByName("FX_ToasterA");
        effect.SetParentWithZeroPos(transform);

        var animLength = 1.117f;
        // AddTo(this) ends both timers along with this object's lifetime.
        Observable.Timer(TimeSpan.FromSeconds(animLength)).Subscribe(_p =>
        {
            this.ShowIcon();
            EffectFactory.Instance.ReturnEffect(effect.gameObject);

        }).AddTo(this);

        // This fires slightly before the icon-restore timer, so the goal is counted before the
        // icon reappears.
        Observable.Timer(TimeSpan.FromSeconds(animLength - 0.017f))
            .Subscribe(_p =>
            {
                if (IngameDataStorage.Instance.IsGoalBlock(specData.goal_code))
                {
                    IngameDataStorage.Instance.CollectGoal(specData.goal_code, false);

                    MoveToGoalIcon();
                }
            }).AddTo(this);
    }

    protected override void MoveToGoalIcon()
    {
        var effect = EffectFactory.Instance.GetEffectByName("FX_ToasterB");
        effect.transform.SetParentWithZeroPos(transform);
        var curve = effect.GetComponent<BezierMoveTween>();
        var targetPos = UIIngameTopGoalItem.goalItemPos[specData.goal_code];
        // Flight time scales with distance: a goal 20 units away takes 2 seconds.
        var time = Vector2.Distance(transform.position, targetPos) * 0.1f;
        var targetCode = specData.goal_code;

        // The effect is registered with DropController for the whole flight and removed in the
        // landing callback before the display signal goes out.
        DropController.Instance.AddCollectingEffect(effect.gameObject);

        // The landing point sits 1.3 units below the stored goal item position.
        targetPos.y -= 1.3f;
        curve.PlayBezier(transform.position, targetPos, 2f, time, () =>
        {
            EffectFactory.Instance.ReturnEffect(effect.gameObject);

            var param = new GoalCollectingData();
            param.code = targetCode;
            param.decreaseCount = -1;

            DropController.Instance.RemoveCollectingEffect(effect.gameObject);
            SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, param);
        }, 0.5f, true);
    }

    public void OnMatchingAround()
    {
        OnDamageBy(null);
    }
}
