/*
 * A cover laid over another block that breaks after two hits. Each hit lowers its HP by one,
 * whether it comes from a nearby match, a block or an item. A hit that leaves HP above zero
 * redraws the sprite. The hit that reaches zero counts a goal, removes the cover from its block,
 * and has the slot re-check combos once the effect ends. ConnectedParentBlock must be called
 * first, because the effect and the removal both go through the covered block.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BlockAcrylic : BlockCover, IMatchingAroundObs, IHPBlock
{
    private int _hp = 2;

    private StringBuilder _spriteNameBuilder;

    protected override void InitOnAwake()
    {
        _icon = GetComponent<SpriteRenderer>();
        _spriteNameBuilder = new StringBuilder();
    }

    public void SetHP(int hp)
    {
        _hp = hp;
        SetIcon(string.Empty);
    }

    public int GetHP()
    {
        return _hp;
    }

    /// <summary>
    /// The argument is ignored, so every redraw uses the name built from the code and the current
    /// HP.
    /// </summary>
    public override void SetIcon(string spriteName)
    {
        base.SetIcon(GetNextSpriteName());
    }

    public void OnMatchingAround()
    {
        Damage();
    }

    public override void OnDamageByItem(HardItemController controller)
    {
        OnDamageBy(null);
    }
    
    public override void OnDamageBy(Block block)
    {
        Damage();
    }

    private void Damage()
    {
        _hp--;
        // Zero or below breaks the cover with the "Acrylic1" trigger; any other value plays
        // "Acrylic2" and shows the sprite for the remaining HP.
        if(_hp <= 0)
        {
            PlayDamageEffect("Acrylic1");
            Die();
        }
        else
        {
            PlayDamageEffect("Acrylic2");
            SetIcon(string.Empty);
        }
    }
    
    private void PlayDamageEffect(string triggerName)
    {
        HideIcon();
        Transform effectTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Acrylic");
        GameObjectUtil.SetParentWithZeroPos(effectTransform, _connectedBlock.getConnectedSlot().transform);
        Effector effector = effectTransform.GetComponent<Effector>();
        effector.Play(triggerName);

        // The slot is read now, while the cover is still linked, because the completion callback
        // runs after Die has already removed the cover.
        TileSlot slot = _connectedBlock.getConnectedSlot();
        effector.AddOnCompleteListener(() =>
        {
            ShowIcon();
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effectTransform.gameObject);
            // Only the breaking hit triggers a combo check, because only then does the covered
            // block lose its cover.
            if(triggerName.Equals("Acrylic1"))
            {
                slot.ComboCheck();
            }
        });
    }

    private void Die()
    {
        Collecting();
        _connectedBlock.DestroyBlockCover();
    }

    private void Collecting()
    {
        Singleton<IngameDataStorage>.Instance.CollectGoal(specData.goal_code, true);
    }

    /// <summary>
    /// Builds the block code followed by the HP, so the name ends in "2" at HP 2 and in "1" after
    /// one hit; the builder is cleared and reused on each call.
    /// </summary>
    private string GetNextSpriteName()
    {
        _spriteNameBuilder.Remove(0, Mathf.Max(0, _spriteNameBuilder.Length));
        _spriteNameBuilder.Append(code);
        _spriteNameBuilder.Append(_hp.ToString());
        return _spriteNameBuilder.ToString();
    }
}
