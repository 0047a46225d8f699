/*
 * A goal obstacle that passes every hit to the cover check instead of taking damage directly. When
 * it dies as a goal block, it sends a collect effect that flies from its slot to the goal icon in
 * the top bar. Arrival updates the goal display and returns the effect to the pool. DropController
 * tracks the effect from the start of the flight until it lands.
 */
using DG.Tweening;
using UnityEngine;

public class BlockCherry : BlockObstacle
{
    /// <summary>
    /// Only one collect effect is held at a time; MoveToGoalIcon and its callbacks all read this
    /// field.
    /// </summary>
    private GameObject _collectEffect;
    public override void OnDamageByItem(HardItemController controller)
    {
        OnDamageBy(null);
    }

    public override void OnDamageBy(Block block)
    {
        CheckBlockCoverOnDamage(block);
    }


    public void Die()
    {
        if (Singleton<IngameDataStorage>.Instance.IsGoalBlock(code))
        {
            PlayCollectingEffect();
            // The goal is counted immediately, while the icon display drops by one only when the
            // effect lands.
            CollectGoal(false);
        }
        // The block leaves the slot right away; the effect lives on separately.
        _connectedSlot.DestroyBlock();
    }

    private void PlayCollectingEffect()
    {
        string trriger = "PuddingCollect1";
        Transform effectTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_PuddingCollect");

        GameObjectUtil.SetParentWithZeroPos(effectTransform, _connectedSlot.transform);
        Effector effector = effectTransform.GetComponent<Effector>();
        // The listener is added before Play so that the completion of this run is caught; the move
        // toward the icon starts only after the collect animation.
        effector.AddOnCompleteListener(() =>
        {
            MoveToGoalIcon();
            effector.RemoveListener();
        });
        effector.Play(trriger);
        _collectEffect = effectTransform.gameObject;
    }

    /// <summary>
    /// 모이는 퍼지 이펙트 보킬 위치 수정
    /// </summary>
    protected override void MoveToGoalIcon()
    {
        Vector3 pos = _collectEffect.transform.position;
        // Shifts the start point by a random amount, up to one unit left or one and a half right
        // and between half a unit and one unit down.
        pos.x += Random.Range(-1f, 1.5f);
        pos.y += Random.Range(-1f, -0.5f);
        Vector2 tgoalIconPos = UIIngameTopGoalItem.goalItemPos[code];
        // The flight time is one tenth of the distance, so a start point 8 units from the icon
        // gives a 0.8 s flight.
        float duration = Vector2.Distance(pos, tgoalIconPos) * 0.1f;
        // Copied into a local before the tween so the callback uses the goal code as it was at
        // launch.
        string goalCode = specData.goal_code;
        Vector3[] path = { pos, tgoalIconPos };
        _collectEffect.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.Linear).OnComplete(() =>
        {
            GoalCollectingData goalCollectingData;
            goalCollectingData.code = goalCode;
            goalCollectingData.decreaseCount = -1;
            Singleton<EffectFactory>.Instance.ReturnEffect(_collectEffect);
            Singleton<DropController>.Instance.RemoveCollectingEffect(_collectEffect);
            SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, goalCollectingData);
        });

        float startScale = getGoalMoveScale();
        float maxScale = GameDefine.COLLECTING_MAX_SCALE;

        Sequence seq = DOTween.Sequence();
        // Scales up to the maximum for the first 70% of the flight and back down to the start
        // scale for the last 30%, then resets the scale to 1 so the pooled effect starts clean
        // next time.
        seq.Append(_collectEffect.transform.DOScale(new Vector3(maxScale, maxScale, 1), duration * 0.7f));
        seq.Append(_collectEffect.transform.DOScale(new Vector3(startScale, startScale, 1), duration * 0.3f))
            .OnComplete(() =>
            {
                _collectEffect.transform.localScale = new Vector3(1, 1, 1);
            });

        Singleton<DropController>.Instance.AddCollectingEffect(_collectEffect);
    }
}
