/*
 * An obstacle with five HP that absorbs hits one at a time. If a rope cover sits on it, the cover
 * blocks the hit; any other cover that reacts to nearby matches takes the hit in its place. Each
 * hit it takes itself plays a brick effect, lowers HP and redraws it through SerPrefab. On death
 * it destroys the block in its slot and, after 0.1 s, breaks each of the four neighbouring bricks
 * whose slot code matches its own code. Each of those neighbours repeats the check in turn, so the
 * break spreads outward in 0.1 s steps.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

public class BlockBrick : BlockObstacle, IMatchingAroundObs, IHPBlock
{
    protected int _hp = 5;
    /// <summary>
    /// Set on the first Die, so a brick reached again by a chain or another hit is destroyed only
    /// once.
    /// </summary>
    protected bool _isDie = false;
    protected StringBuilder _spriteNameBuilder;
    protected GameObject _idleObject;

    public override void ShowFromPool()
    {
        // Pooled bricks are reused, so HP and the death flag are restored before the block is
        // shown again.
        this._hp = 5;
        _isDie = false;
        base.ShowFromPool();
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
    /// The sprite name is ignored; the visual for the current HP comes from SerPrefab, which does
    /// nothing here and is overridden by subclasses.
    /// </summary>
    public override void SetIcon(string spriteName)
    {
        this.SerPrefab();
    }

    public virtual void SerPrefab()
    {
        
    }

    protected override void InitOnAwake()
    {
        _icon = GetComponent<SpriteRenderer>();
        _spriteNameBuilder = new StringBuilder();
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

    protected void Damage()
    {
        // If a cover takes the hit, the brick keeps its HP and plays no effect.
        if (!CheckBlockCoverOnMatching())
        {
            PlayBreakEffect();
            _hp--;
            if (_hp <= 0)
            {
                Die();
            }
            else
            {
                SetIcon(string.Empty);
            }
        }
    }

    protected override void PlayBreakEffect()
    {
        Transform effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_BrickA");
        GameObjectUtil.SetParentWithZeroPos(effect, _connectedSlot.transform);
        // The pooled effect is handed back after a fixed 0.8 s instead of waiting for its
        // animation to finish.
        Observable.Timer(System.TimeSpan.FromSeconds(0.8f)).Subscribe(__ =>
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
        });
    }

    public override bool CheckBlockCoverOnMatching()
    {
        if (_blockCover != null)
        {
            if (_blockCover is BlockRope)
            {
                return true;
            }
            else if (_blockCover is IMatchingAroundObs)
            {
                (_blockCover as IMatchingAroundObs).OnMatchingAround();
                return true;
            }
        }
        return false;
    }

    protected virtual void Die()
    {
        // The flag is set before the neighbours are scheduled, so when a neighbour's chain points
        // back at this brick, the brick does nothing.
        if (!this._isDie)
        {
            this._isDie = true;
            CheckChainCements();
            _connectedSlot.DestroyBlock();
        }
    }

    public void DieOnChain()
    {
        Die();
    }

    private void CheckChainCements()
    {
        List<TileSlot> lookup = Singleton<MapDataManager>.Instance.getTileSlot4Dir(_connectedSlot);
        foreach (TileSlot t in lookup)
        {
            // Compares the neighbouring slot's code with this block's code by ordinal match; only
            // matching slots are scheduled.
            if (t.code.Equals(code, System.StringComparison.Ordinal))
            {
                Observable.Timer(System.TimeSpan.FromSeconds(0.1f)).Subscribe(__ =>
                {
                    Block block = t.getBlock();
                    // The slot is read when the timer fires, so a neighbour that has already been
                    // removed or replaced is skipped.
                    if (block != null)
                    {
                        if (block is BlockBrick)
                        {
                            PlayChainBrokenEffect(block);
                            (block as BlockBrick).DieOnChain();
                        }
                    }
                }).AddTo(this);
            }
        }
    }

    private void PlayChainBrokenEffect(Block block)
    {
        Transform effect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_BrickB");
        GameObjectUtil.SetParentWithZeroPos(effect, block.getConnectedSlot().transform);
        Observable.Timer(System.TimeSpan.FromSeconds(0.8f)).Subscribe(__ =>
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
        });
    }

    private string GetNextSpriteName()
    {
        _spriteNameBuilder.Remove(0, Mathf.Max(0, _spriteNameBuilder.Length));
        _spriteNameBuilder.Append(code);
        _spriteNameBuilder.Append(_hp.ToString());
        return _spriteNameBuilder.ToString();
    }
}
