/*
 * A brick that shows its HP with a child object taken from a prefab store. Each redraw replaces
 * the previous object with the one for the current HP, and death removes it after the base
 * destruction.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;

public class BlockBrickRed : BlockBrick
{
    [SerializeField]
    private BlockBrickStorage prefabStorage;

    public override void SerPrefab()
    {
        // The old object is destroyed first, so only one HP visual is attached at a time.
        this.DestoryIdleObject();
        this._idleObject = prefabStorage.GetObject(BRICK_POS_TYPE.ONLY, _hp);
        GameObjectUtil.SetParentWithZeroPos(_idleObject.transform, this.transform);
    }

    protected override void Die()
    {
        if (!this._isDie)
        {
            // base.Die sets the death flag itself, which is why this override checks the flag
            // first.
            base.Die();
            this.DestoryIdleObject();
        }
    }

    private void DestoryIdleObject()
    {
        if (GameObjectUtil.ISNotNull(_idleObject))
        {
            GameObject.Destroy(_idleObject);
        }
    }
}
