using DG.Tweening;
using UnityEngine;

/// <summary>
/// An obstacle that breaks on its first hit, whether from a nearby match, a block or an item,
/// unless a cover takes the hit. Breaking sends a goal collection if its code is a goal, then
/// destroys it in the slot.
/// </summary>
public class BlockCushion : BlockObstacle, IMatchingAroundObs
{
    public void OnMatchingAround()
    {
        Damage();
    }

    public override void OnDamageBy(Block block)
    {
        Damage();
    }

    public override void OnDamageByItem(HardItemController controller)
    {
        Damage();
    }

    private void Damage()
    {
        if(!CheckBlockCoverOnMatching())
        {
            Collectiong();
            _connectedSlot.DestroyBlock(); //완즐히 사라지는 점만 빼고 다른 방해블럭들의 파괴와 동일하다.
        }
    }

    public override bool CheckBlockCoverOnMatching()
    {
        if(_blockCover != null)
        {
            // A rope cover takes the whole hit. Any other cover that reacts to nearby matches
            // takes the hit itself; in both cases the cushion stays.
            if(_blockCover is BlockRope)
            {
                return true;
            }
            else if(_blockCover is IMatchingAroundObs)
            {
                (_blockCover as IMatchingAroundObs).OnMatchingAround();
                return true;
            }
        }

        return false;
    }

    private void Collectiong()
    {
        if (Singleton<IngameDataStorage>.Instance.IsGoalBlock(code))
        {
            // The fly-to-icon move starts before the goal is counted, and both happen only for
            // goal codes.
            MoveToGoalIcon();
            CollectGoal(false);
        }
    }
}
