/*
 * Decides how wind pressure from a special block reaches an obstacle. A cover, if there is one,
 * takes the push. Otherwise the obstacle is damaged once per special block, and only if its spec
 * allows wind pressure.
 */
using DG.Tweening;
using UnityEngine;

public class BlockObstacle : Block
{
    /// <summary>
    /// The unique ID of the last special block whose wind damaged this obstacle, stored as a float.
    /// </summary>
    protected float lastAttackedSpecialBlockID = 0;

    public override void OnDamageByWindPress(Block block)
    {
        if (GameObjectUtil.ISNotNull(this._blockCover))
        {
            this._blockCover.OnDamageByWindPress(block);
        }
        else
        {
            if (this.IsWindDamageEnable(block as SpecialBlock))
            {
                // The ID is recorded before the damage, so a second push from the same special
                // block is ignored.
                lastAttackedSpecialBlockID = (block as SpecialBlock).uniqueID;
                OnDamageBy(block);
            }
        }
    }

    protected bool IsWindDamageEnable(SpecialBlock block)
    {
        if(specData.ISWindPressure1 == false)
        {
            return false;
        }
        else
        {
            return !(this.lastAttackedSpecialBlockID == block.uniqueID);
        }
    }
}
