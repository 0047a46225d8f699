/*
 * A cover block with six hit points by default that loses one point for each match beside it, each
 * direct hit and each item hit, and redraws its sprite to show the points left. A hit that leaves
 * points plays a pudding effect on the connected slot over the redrawn icon. The last hit kills a
 * cherry block lying underneath, counts the goal, removes the cover and checks combos on the slot
 * thirty frames later. Sprite and effect names both get "_1" at hp 1 or 2 when no cherry is
 * underneath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;

public class BlockPudding : BlockCover, IMatchingAroundObs, IHPBlock
{
    public override void ShowFromPool()
    {
        // hp is reset before base.ShowFromPool so a pooled pudding that was damaged earlier starts
        // full again.
        _hp = 6;
        base.ShowFromPool();
    }

    public void SetHP(int hp)
    {
        _hp = hp;
        // The argument is ignored, because SetIcon always builds the name from _hp.
        SetIcon("");
    }

    public int GetHP()
    {
        return _hp;
    }

    protected override void InitOnAwake()
    {
        _icon = this.GetComponent<SpriteRenderer>();
        _spriteNameBuilder = new StringBuilder();
    }

    private StringBuilder _spriteNameBuilder;

    private int _hp = 6;

    public override void SetIcon(string spriteName)
    {
        base.SetIcon(GetNextSpriteName());
    }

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
        _hp -= 1;

        if (_hp <= 0)
        {
            // With a cherry underneath the final effect is skipped, and Die kills the cherry as
            // well.
            if(HasCherry() == false)
                PlayDamageEffect();

            Die();
        }
        else
        {
            SetIcon(string.Empty);
            PlayDamageEffect();
        }
    }

    private void PlayDamageEffect()
    {
        HideIcon();

        // The effect name uses the hp from before this hit: after dropping to 3 it plays
        // "Pudding4", and after dropping to 2 it plays "Pudding3_1". A final hit with no cherry
        // plays "Pudding1".
        var hpToString = (_hp + 1).ToString();
        var effectName = "Pudding" + hpToString;

        if (HasCherry() ==false && _hp < 3 && _hp > 0)
        {
            effectName = "Pudding" + hpToString + "_1";
        }

        var effect = EffectFactory.Instance.GetEffectByName("FX_Pudding");
        effect.transform.SetParentWithZeroPos(_connectedBlock.getConnectedSlot().transform);

        var effector = effect.GetComponent<Effector>();
        effector.AddOnCompleteListener(() =>
        {
            // The icon hidden at the start stays hidden until the effect reports completion.
            ShowIcon();

            effector.RemoveListener();
            EffectFactory.Instance.ReturnEffect(effect.gameObject);
        });
        effector.Play(effectName);
    }

    private bool HasCherry()
    {
        return _connectedBlock as BlockCherry != null;
    }

    private void Die()
    {
        if (_connectedBlock as BlockCherry != null)
            (_connectedBlock as BlockCherry).Die();

        Collecting();
        _connectedBlock.DestroyBlockCover();

        var connectedSlot = _connectedBlock.getConnectedSlot();

        if (connectedSlot.ISNotNull())
        {
            // The slot is captured before the wait, so the combo check still reaches it after the
            // cover is gone.
            Observable.TimerFrame(30).Subscribe(__ =>
            {
                connectedSlot.ComboCheck();
            });
        }
    }

    private void Collecting()
    {
        IngameDataStorage.Instance.CollectGoal(specData.goal_code, true);
    }

    private string GetNextSpriteName()
    {
        // The builder is cleared and reused, so no new builder is made per redraw. At hp 2 with no
        // cherry the name is code + "2_1".
        _spriteNameBuilder.Remove(0, Mathf.Max(0, _spriteNameBuilder.Length));
        _spriteNameBuilder.Append(this.code);
        _spriteNameBuilder.Append(_hp.ToString());

        if (HasCherry() == false && _hp > 0 && _hp < 3)
        {
            _spriteNameBuilder.Append("_1");
        }


        return _spriteNameBuilder.ToString();
    }
}
