/*
 * A TNT block blasts the eight tiles around a slot, either once or in two stages. The normal
 * attack does a first blast with a 0.9 s damage delay and registers with DropController as a
 * digging TNT. It then stays SUPER, so it ignores damage and is not a matching block. BoomDigging
 * or ForceBoomWhenSuper later sets off the second 0.2 s blast and removes the block. Placement
 * uses the same ready/place effect pair and flamingo check as the rocket, while
 * ForceOneStepBoomAndDestory does one blast and removes the block at once.
 */
using System.Text;
using UnityEngine;

using UniRx;
using System;

public class BlockTNT : SpecialBlock, IDiggingBlock
{

    public ShakeType shakeType;

    /// <summary>
    /// Set to DIGGING by Attack and cleared by BoomDigging, so the second blast can happen only
    /// once.
    /// </summary>
    private TNT_DIGGING_STATE _currentDiggingState;

    private Effector _placeEffect;
    /// <summary>
    /// A looping effect attached to the block while it digs, returned to the pool only in
    /// BoomDigging.
    /// </summary>
    private Effector _diggingEffect;

    public override void ShowFromPool()
    {
        base.ShowFromPool();
        shakeType = ShakeType.TNT;
    }

    public override void OnMatching(bool useEffec)
    {
        if (!CheckBlockCoverOnMatching())
        {
            Run();
        }
    }

    /// <summary>
    /// With no connected slot nothing happens; otherwise the blast centres on that slot's
    /// coordinates.
    /// </summary>
    public override void Run()
    {
        if (_connectedSlot == null) return;

        Attack(_connectedSlot.col, _connectedSlot.row);
    }

    public override void Run(int col, int row)
    {
        Attack(col, row);
    }

    public override void SetMatchingCode(string code)
    {
        base.SetMatchingCode(code);

        // The sprite name is "T_" followed by the code, with no direction part.
        StringBuilder spriteName = new StringBuilder();
        spriteName.Append("T_");
        spriteName.Append(code);

        this._icon.sprite = specData.blockAtlas.GetSprite(spriteName.ToString());
    }

    public override void PlayPlaceReadyEffect()
    {
        string effectName = "FX_Block_T";
        string effectCommand = "Block_T_" + Matching_Code + "a";

        Transform effect = EffectFactory.Instance.GetEffectByName(effectName);
        TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);

        effect.transform.SetParent(tileSlot.transform);
        effect.transform.localPosition = new Vector2(0, 0);

        _placeEffect = effect.GetComponent<Effector>();
        _placeEffect.Play(effectCommand);
    }

    public override void PlaceOnBoardByStartItem()
    {
        string effectName = "FX_Block_T";

        Transform effect = EffectFactory.Instance.GetEffectByName(effectName);
        TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);

        Effector effector = effect.GetComponent<Effector>();

        string effectCommand = "Block_T_" + Matching_Code + "b";

        effect.transform.SetParent(tileSlot.transform);
        effect.transform.localPosition = new Vector2(0, 0);

        effector.AddOnCompleteListener(()=> {
            effector.RemoveListener();
            EffectFactory.Instance.ReturnEffect(effector.gameObject);
        });

        Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
            PlaceEffectComplete();
        });

        effector.Play(effectCommand);
    }

    public override void PlaceOnBoard()
    {
        if (CheckIsThereFlamingo()) return;

        DropController.Instance.AddDropLockCount();

        string effectCommand = "Block_T_" + Matching_Code + "b";

        _placeEffect.AddOnCompleteListener(()=> {
            _placeEffect.RemoveListener();
            EffectFactory.Instance.ReturnEffect(_placeEffect.gameObject);
            DropController.Instance.DecreaseDropLockCount();
        });

        // The timer here is 0.36 s, against 0.5 s on the start-item path.
        Observable.Timer(System.TimeSpan.FromSeconds(0.36f)).Subscribe(_ => {
           PlaceEffectComplete();
        });

        _placeEffect.Play(effectCommand);
    }

    /// <summary>
    /// If the slot holds a flamingo, the ready effect is returned and a single-stage blast replaces
    /// the digging sequence, skipping the drop lock.
    /// </summary>
    protected bool CheckIsThereFlamingo()
    {
        if (! (MapDataManager.Instance.getTileSlot(this.col, this.row).getBlock() is BlockFlamingo)) return false;

        EffectFactory.Instance.ReturnEffect(_placeEffect.gameObject);
        ForceOneStepBoomAndDestory();
        return true;
    }

    /// <summary>
    /// Runs only from IDLE. It does one blast with 0.2 s damage delay and no digging. It then
    /// either destroys the block through its slot or returns it to the factory.
    /// </summary>
    public void ForceOneStepBoomAndDestory()
    {
        if (currentState != BLOCK_STATE.IDLE) return;

        ChangeState(BLOCK_STATE.ON_ATTACK);
        PlayBoomEffect(col, row, false);

        ShakeBoard();
        ChangeDropState(BLOCK_DROP_STATE.IDLE);
        AttackTargetSlots(col, row, 0.2f);

        if (_connectedSlot != null)
        {
            _connectedSlot.DestroyBlock();
        }
        else
        {
            BlockFactory.Instance.ReturnBlock(this);
        }

    }

    /// <summary>
    /// Deregisters from DropController before the second blast, so the controller does not set it
    /// off again.
    /// </summary>
    public void ForceBoomWhenSuper()
    {
        
        DropController.Instance.RemoveDiggingTNT(this);
        this.BoomDigging();
    }

    public override void OnDamageByItem(HardItemController controller = null)
    {
        OnDamageBy();
    }

    public override void OnDamageBy(Block block = null)
    {
        if (!CheckBlockCoverOnDamage(block))
        {
            if (currentState != BLOCK_STATE.SUPER)
            {
                base.OnDamageBy(block);
                Run();
            }
        }
    }

    /// <summary>
    /// 와일드 카드에 의해 TNT가 발동 될 때 
    /// </summary>
    public void OnAttackFromWild()
    {
        this.currentState = BLOCK_STATE.IDLE;

        this.ChangeDropState(BLOCK_DROP_STATE.IDLE);
        this.Run();
    }

    public override void OnCreateAttack()
    { 
        AudioController.Play("pm_sfx_in_tnt_shoot");
        PlayBoomEffect(col, row, false);
        ShakeBoard();
        AttackTargetSlots(col, row, 0.2f);
    }

    /// <summary>
    /// Together these mean IDLE only; the SUPER check adds nothing.
    /// </summary>
    public bool RunEnableState()
    {
        return (
            currentState != BLOCK_STATE.SUPER
            && currentState == BLOCK_STATE.IDLE
            );

        
    }

    /// <summary>
    /// ON_ATTACK is only passed through; the block ends in SUPER, which blocks further Attack,
    /// OnDamageBy and matching until it is set back to IDLE.
    /// </summary>
    protected override void Attack(int col, int row)
    {

        if (!RunEnableState()) return;

        this._currentDiggingState = TNT_DIGGING_STATE.DIGGING;

        ChangeState(BLOCK_STATE.ON_ATTACK);

        PlayBoomEffect(col, row, true);
        PlayDiggingEffect();

        // The first blast damages neighbours after 0.9 s, the second after 0.2 s.
        AttackTargetSlots(col, row, 0.9f);
        ShakeBoard();

        DropController.Instance.AddDiggingTNT(this);
        ChangeState(BLOCK_STATE.SUPER);
        AudioController.Play("pm_sfx_in_tnt_shoot");

    }

    /// <summary>
    /// A SUPER (digging) TNT never counts as a matching block.
    /// </summary>
    public override bool IsMatchingBlock
    {
        get
        {
            if (currentState == BLOCK_STATE.SUPER) return false;
            return base.IsMatchingBlock;
        }
        
    }

    private void ShakeBoard()
    {
        BlockBoard.Instance.boardShaker.Shake(this.shakeType);
    }

    /// <summary>
    /// Locks the centre and its eight neighbours at once, but after the delay damages only the
    /// neighbours. The slots are fetched again by coordinates when the timer fires, and splash
    /// painting depends on whether the centre is a splash tile at that moment.
    /// </summary>
    private void AttackTargetSlots(int col, int row, float delay)
    {
        TileSlot currentSlot = MapDataManager.Instance.getTileSlot(col, row);
        var targetSlots = MapDataManager.Instance.getAround8TileSlot(currentSlot);

        currentSlot.LockByTime(GameDefine.TNT_LOCK_TIME);
        foreach (var item in targetSlots)
        {
            item.LockByTime(GameDefine.TNT_LOCK_TIME);
        }

        Observable.Timer(System.TimeSpan.FromSeconds(delay)).Subscribe(
                _ => {
                    currentSlot = MapDataManager.Instance.getTileSlot(col, row);
                    targetSlots = MapDataManager.Instance.getAround8TileSlot(currentSlot);

                    bool isSplashTile = MapDataManager.Instance.IsSplashTile(currentSlot);

                    foreach (var item in targetSlots)
                    {

                        if(isSplashTile)
                        {
                            item.AddSplashTile();
                        }
                        item.OnDamageBy(this);
                    }
                }
            );
    }

    /// <summary>
    /// The first blast hides the block icon and plays the A1 variant; later blasts play A2 with the
    /// icon left as it is.
    /// </summary>
    private void PlayBoomEffect(int col, int row, bool isFirstBoom)
    {
        TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);

        Transform effect = EffectFactory.Instance.GetEffectByName("FX_Block_TActionA");
        Effector effector = effect.GetComponent<Effector>();
        string effectCommand = string.Empty;
        if (isFirstBoom)
        {
            HideIcon();
            effectCommand = "Block_TActionA1_" + Matching_Code;
        }
        else
        {
            effectCommand = "Block_TActionA2_" + Matching_Code;
        }

        GameObjectUtil.SetParentWithZeroPos(effect.transform, tileSlot.transform);

        effector.AddOnCompleteListener(() => {
            effector.RemoveListener();
            EffectFactory.Instance.ReturnEffect(effector.gameObject);
        });

        effector.Play(effectCommand);

    }

    private void PlayDiggingEffect()
    {
        Transform effect = EffectFactory.Instance.GetEffectByName("FX_Block_TActionB");
        Effector effector = effect.GetComponent<Effector>();
        string effectCommand = "Block_TActionB1_" + Matching_Code;

        GameObjectUtil.SetParentWithZeroPos(effect.transform, this.transform);

        // The listener removes itself before starting B2, so B2's completion does not restart
        // anything and the effect stays until BoomDigging returns it.
        effector.AddOnCompleteListener(()=> {
            effector.RemoveListener();

            effector.Play("Block_TActionB2_" + Matching_Code);
        });

        effector.Play(effectCommand);
        _diggingEffect = effector;

    }

    /// <summary>
    /// Does nothing unless a digging attack is pending. Clearing the state first stops a repeat
    /// call from blasting again.
    /// </summary>
    public void BoomDigging()
    {
        
        if (_currentDiggingState == TNT_DIGGING_STATE.DIGGING)
        {
            this._currentDiggingState = TNT_DIGGING_STATE.IDLE;

            this.PlayBoomEffect(this.col, this.row, false);
            this.AttackTargetSlots(this.col, this.row, 0.2f);
            
            ShakeBoard();

            EffectFactory.Instance.ReturnEffect(_diggingEffect.gameObject);

            if (_connectedSlot != null)
            {
                _connectedSlot.DestroyBlock();
            }
            else
            {
                BlockFactory.Instance.ReturnBlock(this);
            }

            AudioController.Play("pm_sfx_in_tnt_shoot_2");
        }
    }

    /// <summary>
    /// Resetting to IDLE lets a reused TNT pass RunEnableState again.
    /// </summary>
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        ChangeState(BLOCK_STATE.IDLE);
        RemoveUfoReadyEffect();
    }
}
