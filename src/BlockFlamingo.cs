/*
 * Goal block that cannot be broken by hits. Damage and items only reach its cover. When it lands
 * on a TileWater and its code is a goal, it hides its icon, counts the goal and plays a splash
 * effect. After 0.3 s the same effect object flies along a bezier path to the goal icon while the
 * block is destroyed from its slot.
 */
using UniRx;
using UnityEngine;

public class BlockFlamingo : Block
{
    public static int BRING_COUNT;
    public static int CURRENT_CREATED_COUNT = 0;

    private Effector _effect;
    
    public override void OnDamageBy(Block block)
    {
        // Ignores hits when not in a slot or not IDLE. A boomerang hit clears the targeted flag so
        // a paused drop resumes. The cover check's result is discarded because the block itself
        // never breaks.
        if (_connectedSlot == null || currentState != BLOCK_STATE.IDLE) return;
        if (block is BlockBoomerang)
        {
            WasBooTargeted = false;
        }

        CheckBlockCoverOnDamage(block);
    }

    public override void OnDamageByItem(HardItemController controller)
    {
        CheckBlockCoverOnDamage(null);
    }


    /// <summary>
    /// Does not call the base method, so landing triggers no combo check. Landing anywhere other
    /// than water on a goal does nothing.
    /// </summary>
    public override void OnDropArrive()
    {
        if (_connectedSlot.GetConnectedTile() is TileWater)
        {
            if (Singleton<IngameDataStorage>.Instance.IsGoalBlock(code))
            {
                HideIcon();
                CollectGoal();
                PlayIntoWaterEffect();
            }
        }
        
    }

    private void PlayIntoWaterEffect()
    {
        var cocobGO = Singleton<EffectFactory>.Instance.GetEffectByName("FX_BringDownCoCoB");
        cocobGO.transform.SetParent(Singleton<BlockBoard>.Instance.transform);
        cocobGO.transform.position = transform.position;
        
        var effect = cocobGO.GetComponent<Effector>();
        effect.Play("CoCoBDrop");
        // The 0.3 s delay lets the splash play before the flight starts and the block leaves the
        // board. The slot is locked for 0.2 s just before the block is destroyed from it.
        Observable.Timer(System.TimeSpan.FromSeconds(0.3f)).Subscribe((_) => {
            MoveToGoalIcon();
            _connectedSlot.LockByTime(0.2f);
            _connectedSlot.DestroyBlock();
        });

        // Stored so MoveToGoalIcon can reuse this effect object as the flying piece. It is
        // therefore only valid after PlayIntoWaterEffect.
        _effect = effect;
        Singleton<DropController>.Instance.AddCollectingEffect(_effect.gameObject);
        AudioController.Play("pm_sfx_ob_bring_duck");
    }

    /// <summary>
    /// Unlike the base version, no block copy is created: the splash effect itself travels with a
    /// bezier height of 2.0. Its duration is a tenth of the distance. On arrival it returns the
    /// effect to its factory and sends the -1 goal update.
    /// </summary>
    protected override void MoveToGoalIcon()
    {
        var moveBezier = _effect.GetComponent<BezierMoveTween>();
        Vector2 goalTarget = UIIngameTopGoalItem.goalItemPos[code];
        float duration = Vector2.Distance(transform.position, goalTarget) * 0.1f;
        var goalCode = specData.goal_code;
        moveBezier.PlayBezier(transform.position,  goalTarget, 2.0f, duration, () =>
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(_effect.gameObject);
            GoalCollectingData data;
            data.code = goalCode;
            data.decreaseCount = -1;

            Singleton<DropController>.Instance.RemoveCollectingEffect(_effect.gameObject);
            SignalManager<GoalCollectingData>.Notify(SignalTypes.UPDATE_GOAL_BLOCK_DISPLAY, data);
        }, 0.5f, true);
        _effect.Play("CoCoBCollect");
    }
}
