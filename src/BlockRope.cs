/*
 * A cover block with four hit points by default, hit by direct matches, direct damage and items.
 * Each hit plays a tick effect that shows a copy of the covered block's icon, then lowers hp. If
 * points remain, it redraws the sprite as code plus hp. At zero it locks the slot for 0.7 seconds,
 * counts the goal, removes the cover and checks combos at once. The rope sound plays on every hit.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BlockRope : BlockCover, IMatchingDirectObs, IHPBlock
{
    public override void ShowFromPool()
    {
        _hp = 4;
        base.ShowFromPool();
    }

    public void SetHP(int hp)
    {
        _hp = hp;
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

    private int _hp = 4;

    public override void OnMatching(bool useEffect)
    {
        Damage();
    }

    public override void OnDamageByItem(HardItemController controller)
    {
        // Item damage goes through OnDamageBy with a null block, which only calls Damage.
        OnDamageBy(null);
    }

    public override void OnDamageBy(Block block)
    {
        Damage();
    }

    public override void SetIcon(string spriteName)
    {
        base.SetIcon(GetNextSpriteName());
    }

    private void Damage()
    {
        // PlayEffect runs before the decrement, so "Tick" + _hp uses the hp from before the hit: a
        // full rope plays "Tick4".
        PlayEffect();

        _hp -= 1;

        if (_hp <= 0)
        {
            Die();
        }
        else
        {
            SetIcon(string.Empty);
        }

        AudioController.Play("pm_sfx_ob_rope");
    }

    private void PlayEffect()
    {
        var effect = EffectFactory.Instance.GetEffectByName("FX_Tick");
        effect.transform.SetParentWithZeroPos(_connectedBlock.getConnectedSlot().transform);

        var effector = effect.GetComponent<Effector>();

        var blockIconChanger = effect.GetComponent<BlockIconChanger>();
        // The effect shows a copy of the covered block's icon while the real icon is hidden.
        blockIconChanger.SetIcon(_connectedBlock);

        _connectedBlock.HideIcon();
        effector.AddOnCompleteListener(() =>
        {
            // By the time the effect ends the rope may have died, so the callback checks that the
            // connected block is still set before showing its icon.
            if (_connectedBlock.ISNotNull())
            {
                _connectedBlock.ShowIcon();
            }

            effector.RemoveListener();
            EffectFactory.Instance.ReturnEffect(effect.gameObject);
        });
        effector.Play("Tick" + _hp);
    }

    private void Die()
    {
        // The slot is locked before the cover is removed, and the combo check runs right away
        // rather than after a delay.
        _connectedBlock.getConnectedSlot().LockByTime(0.7f);
        Collecting();
        _connectedBlock.DestroyBlockCover();
        _connectedBlock.getConnectedSlot().ComboCheck();
    }

    private void Collecting()
    {
        IngameDataStorage.Instance.CollectGoal(specData.goal_code, true);
    }

    private string GetNextSpriteName()
    {
        // At hp 3 the name is code + "3".
        _spriteNameBuilder.Remove(0, Mathf.Max(0, _spriteNameBuilder.Length));
        _spriteNameBuilder.Append(this.code);
        _spriteNameBuilder.Append(_hp.ToString());
        return _spriteNameBuilder.ToString();
    }
}
