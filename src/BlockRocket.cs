/*
 * A match-3 rocket block clears a line of tiles across the board, either the whole column or the
 * whole row through its slot. Placement is a two-step call order: PlayPlaceReadyEffect stores the
 * effect that PlaceOnBoard later finishes. Attack, OnCreateAttack and Run feed RunRowHost or
 * RunColHost, which choose the plain or splash-mode ray walk. Each walk locks every slot it passes
 * at once, then damages the slots one by one through UniRx timers. The shared BLOCK_STATE gates
 * firing: IDLE or SUPER may fire, and ON_ATTACK blocks a second shot until the block is pooled
 * again.
 */
using System;
using UnityEngine;

using UniRx;

public class BlockRocket : SpecialBlock
{
    /// <summary>
    /// Decides which sweep runs: ROW fires RunRowHost and COL fires RunColHost. It also picks the
    /// "0" or "1" part of sprite and effect names.
    /// </summary>
    private BLOCK_ROCKET_DIRECTION _direction;
    /// <summary>
    /// Holds 0 or 1, as set by SetDirection(string). DefaultRotate reads it.
    /// </summary>
    private int _currentDirection;

    public ShakeType shakeType;
    
    private bool _isCreated = false;

    /// <summary>
    /// Set only by PlayPlaceReadyEffect. PlaceOnBoard and CheckIsThereFlamingo use it, so those
    /// need the ready effect to have played first.
    /// </summary>
    private Effector _placeEffect;

    public override void ShowFromPool()
    {
        base.ShowFromPool();

        shakeType = ShakeType.ROCKET;
    }

    public override void SetMatchingCode(string code)
    {
        base.SetMatchingCode(code);
        SetIcon();
    }

    /// <summary>
    /// Builds the sprite name from the direction digit and the matching code. With COL and code X
    /// the name is "R0_X", and with ROW it is "R1_X". An empty or null code leaves the sprite
    /// unchanged.
    /// </summary>
    public void SetIcon()
    {
        if (!string.IsNullOrEmpty(_matching_code))
        {
            string iconName = "R";
            if (_direction == BLOCK_ROCKET_DIRECTION.COL)
                iconName += "0";
            else
                iconName += "1";

            iconName = iconName + "_" + _matching_code;

            _icon.sprite = specData.blockAtlas.GetSprite(iconName);
        }
    }

    public BLOCK_ROCKET_DIRECTION GetDirection()
    {
        return _direction;
    }
    public void SetDirection(BLOCK_ROCKET_DIRECTION dir)
    {
        _direction = dir;
    }

    public void SetDirection(string code)
    {

        // Reads the second character, so the code must be at least two characters long. A
        // character other than '0', '1' or 'r' leaves both direction fields as they were.
        char directionCode = code[1];
        switch (directionCode)
        {
            case '0':
                _direction = BLOCK_ROCKET_DIRECTION.COL;
                _currentDirection = int.Parse(directionCode.ToString());
                break;
            case '1':
                _direction = BLOCK_ROCKET_DIRECTION.ROW;
                _currentDirection = int.Parse(directionCode.ToString());
                break;
            case 'r':
                // Random.Range with int arguments excludes the upper bound, so randomDirection is 0
                // or 1. Here 0 maps to ROW, the reverse of the '0' case above, which maps to COL.
                int randomDirection = UnityEngine.Random.Range(0, 2);
                _currentDirection = randomDirection;
                _direction = randomDirection == 0 ? BLOCK_ROCKET_DIRECTION.ROW : BLOCK_ROCKET_DIRECTION.COL;
                break;
        }
    }

    /// <summary>
    /// Parents the pooled effect to this block's tile at zero offset and keeps it in _placeEffect.
    /// PlaceOnBoard plays its second phase later.
    /// </summary>
    public override void PlayPlaceReadyEffect()
    {
        string effectName = "FX_Block_R";
        string effectCommand = "Block_R_" + Matching_Code + "a";

        Transform effect = EffectFactory.Instance.GetEffectByName(effectName);
        TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);

        effect.transform.SetParent(tileSlot.transform);
        effect.transform.localPosition = new Vector2(0, 0);

        _placeEffect = effect.GetComponent<Effector>();
        _placeEffect.Play(effectCommand);
    }

    /// <summary>
    /// Placement path that skips the ready phase. It gets its own effect instance and returns it to
    /// the pool when the animation completes. PlaceEffectComplete runs on a fixed 0.5 s timer,
    /// whether or not the animation has ended.
    /// </summary>
    public override void PlaceOnBoardByStartItem()
    {
        string effectName = "FX_Block_R";

        Transform effect = EffectFactory.Instance.GetEffectByName(effectName);
        TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);

        Effector effector = effect.GetComponent<Effector>();

        effect.transform.SetParent(tileSlot.transform);
        effect.transform.localPosition = new Vector2(0, 0);

        var directionCode = _direction == BLOCK_ROCKET_DIRECTION.COL ? "0" : "1";

        string effectCommand = "Block_R" + directionCode + "_" + Matching_Code + "b";

        effector.AddOnCompleteListener(()=> {
            effector.RemoveListener();
            EffectFactory.Instance.ReturnEffect(effector.gameObject);
        });

        Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
            PlaceEffectComplete();
        });

        effector.Play(effectCommand);
    }

    /// <summary>
    /// Second half of the normal placement; it needs the _placeEffect stored by
    /// PlayPlaceReadyEffect.
    /// </summary>
    public override void PlaceOnBoard()
    {
        if (CheckIsThereFlamingo()) return;

        // Held until the place effect completes, where the completion listener calls
        // DecreaseDropLockCount. The flamingo path returns before this, so it never takes the
        // lock.
        DropController.Instance.AddDropLockCount();

        var directionCode = _direction == BLOCK_ROCKET_DIRECTION.COL ? "0" : "1";
        string effectCommand = "Block_R"+ directionCode +"_" + Matching_Code + "b";

        _placeEffect.AddOnCompleteListener(()=> {
            _placeEffect.RemoveListener();
            EffectFactory.Instance.ReturnEffect(_placeEffect.gameObject);
            DropController.Instance.DecreaseDropLockCount();
        });

        Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
           PlaceEffectComplete();
        });

        _placeEffect.Play(effectCommand);
    }

    /// <summary>
    /// Looks at whatever block the slot currently holds, which may not be this one. If that block
    /// is a flamingo, the place effect goes back to the pool. The rocket then fires at its own
    /// position through Run(col, row), which also returns it to the block factory.
    /// </summary>
    protected bool CheckIsThereFlamingo()
    {
        
        var currentSlot = MapDataManager.Instance.getTileSlot(this.col, this.row);

        var block = currentSlot.getBlock();

        bool result = false;
        if (block is BlockFlamingo)
        {
            EffectFactory.Instance.ReturnEffect(_placeEffect.gameObject);
            Run(col, row);
            result = true;
        }

        return result;
    }

    private bool CheckRocketTutorial()
    {
        return false;
    }

    public override void OnMatching(bool useEffect)
    {
        if (!CheckBlockCoverOnMatching())
        {
            Run();
        }
    }

    /// <summary>
    /// Only values 1, 2 and 3 change the z angle. Any other value, including the 0 or 1 that
    /// SetDirection(string) stores, keeps the current rotation.
    /// </summary>
    private void DefaultRotate()
    {
        Vector3 localRotation = this.transform.localRotation.eulerAngles;
        switch (this._currentDirection)
        {
            case 1:
                localRotation.z = -301.4f;
                break;
            case 2:
                localRotation.z = 0f;
                break;
            case 3:
                localRotation.z = -58.6f;
                break;
        }
        this.transform.localEulerAngles = localRotation;
    }
    
    /// <summary>
    /// Does nothing when the block has no connected slot. Otherwise it fires from that slot's
    /// coordinates and then has the slot destroy its block.
    /// </summary>
    public override void Run()
    {
        if (_connectedSlot != null) {
            Attack(_connectedSlot.col, _connectedSlot.row);
            _connectedSlot.DestroyBlock();
        }
    }

    /// <summary>
    /// Fires from the given coordinates rather than a connected slot, then returns this block
    /// straight to the block factory.
    /// </summary>
    public override void Run(int col, int row)
    {
        Attack(col, row);
        BlockFactory.Instance.ReturnBlock(this);
    }

    public override void OnDamageByItem(HardItemController controller = null)
    {
        OnDamageBy();
    }

    /// <summary>
    /// Damage is ignored while the block is SUPER or its cover absorbs the hit.
    /// </summary>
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
    /// 와일드 카드에 의해 로켓이 발사 될 때 
    /// </summary>
    /// <param name="block"></param>
    public void OnDamageFromWild(Block block)
    {

        // Forcing IDLE lets Attack's RunEnableState check pass even if the rocket was already
        // ON_ATTACK.
        this.currentState = BLOCK_STATE.IDLE;

        if (!CheckBlockCoverOnDamage(block))
        {
            base.OnDamageBy(block);
            Run();
        }
    }

    /// <summary>
    /// Fires both halves of the sweep without checking or changing BLOCK_STATE. Unlike Attack, it
    /// does not lock the origin slot.
    /// </summary>
    public override void OnCreateAttack()
    { 

        AudioController.Play("pm_sfx_in_rocket_shoot");
        ShakeBoard(ShakeType.ROCKET_LR);
        if (_direction == BLOCK_ROCKET_DIRECTION.ROW)
        {
            RunRowHost(col, row);
        }
        else
        {
            RunColHost(col, row);
        }

    }

    /// <summary>
    /// Only SUPER and IDLE may fire. Attack moves the block to ON_ATTACK, so repeat calls return
    /// early until OnReturnToPool sets IDLE again.
    /// </summary>
    public bool RunEnableState()
    {
        return (
            currentState == BLOCK_STATE.SUPER 
            || currentState == BLOCK_STATE.IDLE
            );
    }

    protected override void Attack(int col, int row)
    {

        if (!RunEnableState()) return;

        ChangeState(BLOCK_STATE.ON_ATTACK);
        ShakeBoard(ShakeType.ROCKET_LR);
        
        if (_direction == BLOCK_ROCKET_DIRECTION.ROW)
        {
            this.RunRowHost(col, row);
        }
        else
        {
            this.RunColHost(col, row);
        }

        // The origin slot is not visited by either sweep loop, so it is locked here for the same
        // ROCKET_LOCK_TIME.
        MapDataManager.Instance.getTileSlot(col, row).LockByTime(GameDefine.ROCKET_LOCK_TIME);
        AudioController.Play("pm_sfx_in_rocket_shoot");
    }

    private void ShakeBoard(ShakeType type)
    {
        BlockBoard.Instance.boardShaker.Shake(type);
    }

    /// <summary>
    /// Like RunCol, but it also paints splash tiles. Each half has a counter that its timer
    /// callbacks share. A slot whose row equals the counter gets painted, and the counter then
    /// moves one step further out. Painting therefore spreads along the ray behind the damage.
    /// </summary>
    private void RunColSplashMode(int pCol, int pRow)
    {
        MapDataManager mdm = MapDataManager.Instance;

        int col = pCol;

        int row = pRow - 1;
        float timeSpan = 0f;

        // The value -1 matches no row, so nothing is painted unless a splash tile is found.
        int currentSplashTopRow = -1;
        int currentSplashUnderRow = -1;

        TileSlot centerSlot = mdm.getTileSlot(pCol, pRow);

        bool isGetSplashRowInfo = false;
        // If the centre is a splash tile, painting starts at the first slot of the ray.
        if (mdm.IsSplashTile(centerSlot))
        {
            currentSplashUnderRow = row;
            isGetSplashRowInfo = true;

        }

        // The origin is never included; the walk starts one row away and ends at the board edge or
        // just after a cushion.
        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            // The lock is applied straight away to the whole ray. The timer later changes it to a
            // timed lock when the damage arrives.
            slot.Lock();
            // Only the first splash tile on the ray is recorded. Painting starts one slot past it.
            // For example, with pRow 5 and a splash tile at row 3, rows 2, 1 and onward toward row
            // 0 get painted, and row 4 does not.
            if ( !isGetSplashRowInfo && mdm.IsSplashTile(slot)) {
                currentSplashUnderRow = row - 1;
                isGetSplashRowInfo = true;
            }
            // The delay grows by ROCKET_INTERVAL per slot, so the slot k steps away is hit at
            // (k-1)×ROCKET_INTERVAL. AddTo ties the timer to this component.
            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                // This compares against the shared counter at fire time, not the value from when
                // the timer was scheduled.
                if (currentSplashUnderRow == slot.row) {
                    slot.AddSplashTile();
                    currentSplashUnderRow--;
                }

                slot.OnDamageBy(this);

            }).AddTo(this);

            // The cushion slot itself is still scheduled for damage; the ray stops after it.
            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }

            timeSpan += GameDefine.ROCKET_INTERVAL;
            row--;
        }

        row = pRow + 1;
        timeSpan = 0f;

        

        // isGetSplashRowInfo is reset, so the upward sweep starts its own paint run.
        isGetSplashRowInfo = false;
        if (mdm.IsSplashTile(centerSlot))
        {
            currentSplashTopRow = row;
            isGetSplashRowInfo = true;

        }

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();
            // For the upward half the start is one row above the first splash tile found, and the
            // counter then counts up.
            if (!isGetSplashRowInfo && mdm.IsSplashTile(slot))
            {
                currentSplashTopRow = row + 1;
                isGetSplashRowInfo = true;
            }
            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);

                if (currentSplashTopRow == slot.row)
                {
                    slot.AddSplashTile();
                    currentSplashTopRow++;
                }
                slot.OnDamageBy(this);

            }).AddTo(this);

            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }

            timeSpan += GameDefine.ROCKET_INTERVAL;
            row++;
        }
    }

    /// <summary>
    /// Row version of RunColSplashMode. The right half uses increasing columns and the left half
    /// uses decreasing ones, each with its own shared paint counter.
    /// </summary>
    private void RunRowSplashMode(int pCol, int pRow)
    {
        MapDataManager mdm = MapDataManager.Instance;

        int col = pCol + 1;

        int row = pRow;
        float timeSpan = 0f;
        int currentSplashRightCol = -1;
        int currentSplashLeftCol = -1;


        TileSlot centerSlot = mdm.getTileSlot(pCol, pRow);

        // The variable keeps its row-based name but records column information here.
        bool isGetSplashRowInfo = false;
        if (mdm.IsSplashTile(centerSlot))
        {
            currentSplashRightCol = col;
            isGetSplashRowInfo = true;

        }

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();

            if (!isGetSplashRowInfo && mdm.IsSplashTile(slot))
            {
                currentSplashRightCol = col + 1;
                isGetSplashRowInfo = true;

            }

            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);


                // A match at fire time paints the slot and moves the counter one column further
                // right.
                if (slot.col == currentSplashRightCol)
                {
                    slot.AddSplashTile();
                    currentSplashRightCol++;
                }
                slot.OnDamageBy(this);

            }).AddTo(this);

            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }

            timeSpan += GameDefine.ROCKET_INTERVAL;
            col++;
        }


        // Resetting the delay to zero makes the left half travel at the same time as the right
        // half.
        col = pCol - 1;
        timeSpan = 0f;
        isGetSplashRowInfo = false;
        if (mdm.IsSplashTile(centerSlot))
        {
            currentSplashLeftCol = col;
            isGetSplashRowInfo = true;

        }

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();

            // For example, with pCol 4 and a splash tile at column 2, painting covers column 1 and
            // down toward column 0.
            if (!isGetSplashRowInfo && mdm.IsSplashTile(slot))
            {
                currentSplashLeftCol = col - 1;
                isGetSplashRowInfo = true;

            }

            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                if (slot.col == currentSplashLeftCol)
                {
                    slot.AddSplashTile();
                    currentSplashLeftCol--;
                }
                slot.OnDamageBy(this);

            }).AddTo(this);

            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }

            timeSpan += GameDefine.ROCKET_INTERVAL;
            col--;
        }

    }

    /// <summary>
    /// Plain column sweep with no splash painting. It goes toward lower rows first, then toward
    /// higher rows, and both halves start at delay 0.
    /// </summary>
    private void RunCol(int pCol, int pRow)
    {
        MapDataManager mdm = MapDataManager.Instance;

        int col = pCol;

        int row = pRow - 1;
        float timeSpan = 0f;

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();
                
            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                slot.OnDamageBy(this);

            }).AddTo(this);

            timeSpan += GameDefine.ROCKET_INTERVAL;
            row--;
            // The check runs after the delay and row have advanced, so the cushion slot is still
            // damaged before the walk stops.
            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }
        }

        row = pRow + 1;
        timeSpan = 0f;

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();

            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                slot.OnDamageBy(this);

            }).AddTo(this);

            timeSpan += GameDefine.ROCKET_INTERVAL;
            row++;
            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }
        }
    }

    /// <summary>
    /// The action effect here is placed at the block's own col and row, not at pCol and pRow.
    /// </summary>
    private void RunRowHost(int pCol, int pRow)
    {
        CreateActionEffect(this.col, this.row);

        if (!IngameDataStorage.Instance.IsSpashMode)
        {
            RunRow(pCol, pRow);
        }
        else
        {
            RunRowSplashMode(pCol, pRow);
        }
    }

    private void RunColHost(int pCol, int pRow)
    {
        CreateActionEffect(pCol, pRow);

        if (!IngameDataStorage.Instance.IsSpashMode)
        {
            RunCol(pCol, pRow);
        }
        else
        {
            RunColSplashMode(pCol, pRow);
        }
    }

    /// <summary>
    /// Plays the direction-specific launch effect at the given tile after a 0.05 s timer. The
    /// effect goes back to the pool when its animation completes.
    /// </summary>
    private void CreateActionEffect(int col, int row)
    {
        Observable.Timer(System.TimeSpan.FromSeconds(0.05f)).Subscribe(_ =>
        {
            var effect = EffectFactory.Instance.GetEffectByName("FX_Block_RAction");
            var effector = effect.GetComponent<Effector>();
            string effectCommand = "Block_RAction";

            if (_direction == BLOCK_ROCKET_DIRECTION.COL)
            {
                effectCommand = effectCommand + "0_" + Matching_Code;
            }
            else
            {
                effectCommand = effectCommand + "1_" + Matching_Code;
            }

            effector.AddOnCompleteListener(()=> {
                effector.RemoveListener();
                EffectFactory.Instance.ReturnEffect(effector.gameObject);
            });

            effector.Play(effectCommand);

            TileSlot tileSlot = MapDataManager.Instance.getTileSlot(col, row);
            // The effect is parented with zero local position first, so it sits centred on the
            // tile.
            GameObjectUtil.SetParentWithZeroPos(effector.transform, tileSlot.transform);
            effector.transform.SetParent(tileSlot.transform);

        });
    }

    /// <summary>
    /// Plain row sweep, walking right from pCol+1 and left from pCol-1, with delays growing by
    /// ROCKET_INTERVAL per slot.
    /// </summary>
    private void RunRow(int pCol, int pRow)
    {
        MapDataManager mdm = MapDataManager.Instance;

        int col = pCol + 1;

        int row = pRow;
        float timeSpan = 0f;

        //RIGHT;
        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();

            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                slot.OnDamageBy(this);

            }).AddTo(this);

            timeSpan += GameDefine.ROCKET_INTERVAL;
            col++;
            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }
        }

        col = pCol - 1;
        timeSpan = 0f;

        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = mdm.getTileSlot(col, row);

            slot.Lock();

            Observable.Timer(TimeSpan.FromSeconds(timeSpan)).Subscribe(__ =>
            {
                slot.LockByTime(GameDefine.ROCKET_LOCK_TIME);
                slot.OnDamageBy(this);

            }).AddTo(this);

            timeSpan += GameDefine.ROCKET_INTERVAL;
            col--;
            if (slot.code.Equals(GameDefine.BLOCK_CUSHION, StringComparison.Ordinal))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Putting the block back to IDLE lets a reused rocket pass RunEnableState again.
    /// </summary>
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();

        this._isCreated = false;
        ChangeState(BLOCK_STATE.IDLE);
    }
}
