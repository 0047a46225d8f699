/*
 * Merged TNT and rocket block that sweeps three-wide lines across the board. Run clears the saved
 * special slots, plays the merge and action effects, then pulls in or damages the eight
 * surrounding blocks, and starts Attack 1.36 s later. Attack first hits the saved special blocks
 * and fires three rows outward starting two cells from the center. After 0.83 s it fires three
 * columns and destroys the block from its tile. When the in-game storage reports splash mode, the
 * same sweep also spreads splash tiles along each line.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class BlockTNT_Rocket : BlockMix
{
    /// <summary>
    /// Neighbour slots that hold special blocks are not damaged during the merge. They are saved
    /// here and hit when Attack runs.
    /// </summary>
    private List<TileSlot> _aroundSpecialBlocks = new List<TileSlot>();

    public override void Run()
    {
        // The list is cleared so that slots saved by an earlier Run are not hit again.
        _aroundSpecialBlocks.Clear();

        PlayMergeEffect();

        MergeAroundBlocksToTNT_Rocket();

        PlayActionEffect();

        // Attack waits 1.36 s. AddTo ties the timer to this component, so the timer is disposed
        // together with it.
        Observable.Timer(TimeSpan.FromSeconds(1.36f)).Subscribe(_ =>
        {
            Attack();
        }).AddTo(this);
    }

    private void PlayMergeEffect()
    {
        var effecTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_RxT");
        var effector = effecTransform.GetComponent<Effector>();

        var mergeEffectBlock = effecTransform.GetComponent<TntRocketMergeEffectBlockChangeIcon>();
        // The merge effect shows both source icons, plus the rocket icons taken from whichever
        // source block is the rocket.
        mergeEffectBlock.SetIcons(_selectedBlock, _subBlock);
        mergeEffectBlock.SetRocketIcons(GetRocketBlock());

        effecTransform.SetParent(_connectedSlot.transform);
        // The effect returns itself to the factory when its animation completes.
        effector.AddOnCompleteListener(() =>
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(effecTransform.gameObject);
        });
        // The direction describes where the selected block sits relative to the sub block, and it
        // picks both the effect offset and its name. Example: on the same row, selected col 2 and
        // sub col 3 give L, so the effect sits at (1, 0) from the connected slot and plays
        // Block_RxT_L.
        var directionName = GetDirectionName(_selectedBlock, _subBlock);
        var effectName = "Block_RxT_" + GetDirectionName(_selectedBlock, _subBlock);
        if (directionName.Equals("U"))
        {
            effecTransform.transform.localPosition = new Vector2(0f, -1f);
        }
        else if (directionName.Equals("D"))
        {
            effecTransform.transform.localPosition = new Vector2(0f, 1f);
        }
        else if (directionName.Equals("L"))
        {
            effecTransform.transform.localPosition = new Vector2(1f, 0f);
        }
        else
        {
            effecTransform.transform.localPosition = new Vector2(-1f, 0f);
        }
        effector.Play(effectName);
    }

    private Block GetRocketBlock()
    {
        if (_selectedBlock is BlockRocket)
        {
            return _selectedBlock;
        }

        return _subBlock;
    }

    /// <summary>
    /// Rows are compared first. Equal rows mean a horizontal pair, and anything else is treated as
    /// vertical. Equal columns on the same row return R.
    /// </summary>
    private string GetDirectionName(Block selBlock, Block subBlock)
    {
        if (selBlock.row == subBlock.row)
        {
            if (selBlock.col < subBlock.col)
                return "L";
            else
                return "R";
        }
        else
        {
            if (selBlock.row > subBlock.row)
                return "U";
            else
                return "D";
        }
    }

    /// <summary>
    /// The action effect is placed on the tile at this block's own cell, and its command ends with
    /// the matching code.
    /// </summary>
    private void PlayActionEffect()
    {
        var effectActionTransform = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Block_RxTAction");
        var tSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);

        GameObjectUtil.SetParentWithZeroPos(effectActionTransform, tSlot.transform);

        var effector = effectActionTransform.GetComponent<Effector>();
        var effectCommand = "Block_RxTAction_" + Matching_Code;
        effector.Play(effectCommand);
    }

    private void MergeAroundBlocksToTNT_Rocket()
    {
        var mapManager = Singleton<MapDataManager>.Instance;
        var aroundSlots = mapManager.getAround8TileSlot(_connectedSlot);
        // The splash state is read once here, so the tween callbacks use the value it had at merge
        // time.
        var isSplashSlot = mapManager.IsSplashTile(_connectedSlot);

        // Each of the 8 neighbours is locked for 2.5 s and then handled by kind. Empty and
        // flamingo slots are left alone and special blocks are saved for later. Droppable blocks
        // slide into the center over 0.3 s before their slot is damaged, and anything else is
        // damaged at once.
        for (var i = 0; i < aroundSlots.Count; i++)
        {
            var aroundSlot = aroundSlots[i];
            aroundSlot.LockByTime(2.5f);

            var block = aroundSlot.getBlock();
            if (block == null) continue;
            if (block is BlockFlamingo) continue;

            if (block is SpecialBlock)
            {
                _aroundSpecialBlocks.Add(aroundSlot);
                continue;
            }

            if (block.IsDropEnableBlock)
            {
                // The tween moves only the block's transform. Damage lands on the slot after the
                // move completes.
                block.transform
                .DOMove(_connectedSlot.transform.position, 0.3f)
                .OnComplete(() =>
                    {
                        if (isSplashSlot)
                            aroundSlot.AddSplashTile();

                        aroundSlot.OnDamageBy(this);
                    }
                );
                continue;
            }

            if (isSplashSlot)
                aroundSlot.AddSplashTile();

            aroundSlot.OnDamageBy(this);
        }
    }

    private void MergedArroudBlockAttack()
    {
        for (var i = 0; i < _aroundSpecialBlocks.Count; ++i)
        {
            _aroundSpecialBlocks[i].OnDamageBy(this);
        }
    }

    /// <summary>
    /// In splash mode every saved special slot is marked as splash before it is hit, whatever its
    /// own state.
    /// </summary>
    private void MergedArroudBlockAttackSplashMode()
    {
        for (var i = 0; i < _aroundSpecialBlocks.Count; ++i)
        {
            var slot = _aroundSpecialBlocks[i];
            slot.AddSplashTile();
            slot.OnDamageBy(this);
        }
    }

    protected override void Attack()
    {
        // Outside splash mode the rows at row-1, row and row+1 fire immediately. The columns at
        // col-1, col and col+1 follow after 0.83 s, and the block leaves its tile together with
        // the columns.
        if (!Singleton<IngameDataStorage>.Instance.IsSpashMode)
        {
            MergedArroudBlockAttack();

            RemoveRowLine(col, row);
            RemoveRowLine(col, row + 1);
            RemoveRowLine(col, row - 1);

            Observable.Timer(TimeSpan.FromSeconds(0.83f)).Subscribe(_ =>
            {
                RemoveColLine(col, row);
                RemoveColLine(col - 1, row);
                RemoveColLine(col + 1, row);

                DestroyFromTile();
            }).AddTo(this);

            return;
        }

        // Splash mode uses the same timing but runs the splash-aware sweeps.
        MergedArroudBlockAttackSplashMode();

        RunRowSplashMode(col, row);
        RunRowSplashMode(col, row + 1);
        RunRowSplashMode(col, row - 1);

        Observable.Timer(TimeSpan.FromSeconds(0.83f)).Subscribe(_ =>
        {
            RunColSplashMode(col, row);
            RunColSplashMode(col - 1, row);
            RunColSplashMode(col + 1, row);

            DestroyFromTile();
        }).AddTo(this);
    }

    private bool CheckOneOfAroundTileHaveSplash()
    {
        var aroundList = Singleton<MapDataManager>.Instance.getAround8TileSlot(_connectedSlot);
        foreach (var slot in aroundList)
        {
            if (slot.IsSplashTile)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each arm starts two cells from the origin and walks outward while it stays on the board.
    /// Every slot is locked at once, but damage is staggered by ROCKET_INTERVAL per step. A cushion
    /// tile is still hit but ends that arm. Example: with origin row 5, the first arm visits rows
    /// 3, 2, 1 and onward, and the second visits rows 7, 8 and onward.
    /// </summary>
    private void RemoveColLine(int pCol, int pRow)
    {
        var mapManager = Singleton<MapDataManager>.Instance;
        var delayTime = 0f;
        var curCol = pCol;
        var curRow = pRow - 2;

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            // nextSlot is declared inside the loop, so each timer closure keeps its own slot.
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();
            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            --curRow;
        }

        curRow = pRow + 2;
        delayTime = 0f;
        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();
            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            ++curRow;
        }
    }

    /// <summary>
    /// Row counterpart of RemoveColLine. The first arm walks from col+2 with increasing column and
    /// the second from col-2 with decreasing column. Both use the same locking, staggered damage
    /// and cushion stop.
    /// </summary>
    private void RemoveRowLine(int pCol, int pRow)
    {
        var mapManager = Singleton<MapDataManager>.Instance;
        var delayTime = 0f;
        var curCol = pCol + 2;
        var curRow = pRow;

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();
            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            ++curCol;
        }

        curCol = pCol - 2;
        delayTime = 0f;
        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();
            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            --curCol;
        }
    }

    /// <summary>
    /// Works like RemoveColLine but also grows splash along the column. Each arm tracks the next
    /// row to mark. A timer marks its slot only when the slot's row equals that value and then
    /// moves the value one row outward, so splash spreads outward one row per marked slot.
    /// </summary>
    private void RunColSplashMode(int pCol, int pRow)
    {
        var mapManager = Singleton<MapDataManager>.Instance;
        var curCol = pCol;
        var curRow = pRow - 2;
        var delayTime = 0f;

        var currentSplashTopRow = -1;
        var currentSplashUnderRow = -1;

        var oriSlot = mapManager.getTileSlot(pCol, pRow);

        // findFirstRow is reset before the second arm, so each arm looks for its own splash tile.
        var findFirstRow = false;
        // If the cell at the line's origin is a splash tile, marking starts at the arm's first
        // cell. Otherwise marking begins just past the first splash tile the arm meets. Example:
        // origin row 5 has no splash and the first splash tile is at row 2, so rows 1 and 0 are
        // marked as their timers fire, provided the arm reaches them.
        if (MapDataManager.IsInBoard(pCol, pRow) && mapManager.IsSplashTile(oriSlot))
        {
            currentSplashUnderRow = curRow;
            findFirstRow = true;
        }

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();

            if (!findFirstRow)
            {
                if (mapManager.IsSplashTile(nextSlot))
                {
                    currentSplashUnderRow = curRow - 1;
                    findFirstRow = true;
                }
            }

            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                // The counter is shared by every timer of this arm. A slot is marked only after
                // the slot before it in the chain has been marked, in timer order.
                if (currentSplashUnderRow == nextSlot.row)
                {
                    nextSlot.AddSplashTile();
                    currentSplashUnderRow--;
                }

                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            --curRow;
        }

        curRow = pRow + 2;
        delayTime = 0f;
        findFirstRow = false;

        if (MapDataManager.IsInBoard(pCol, pRow) && mapManager.IsSplashTile(oriSlot))
        {
            currentSplashTopRow = curRow;
            findFirstRow = true;
        }

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();

            if (!findFirstRow)
            {
                if (mapManager.IsSplashTile(nextSlot))
                {
                    currentSplashTopRow = curRow + 1;
                    findFirstRow = true;
                }
            }

            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);
                if (currentSplashTopRow == nextSlot.row)
                {
                    nextSlot.AddSplashTile();
                    currentSplashTopRow++;
                }

                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            ++curRow;
        }
    }

    /// <summary>
    /// Row version of RunColSplashMode. It uses the same start rule and marking chain, walking with
    /// increasing column and then decreasing column from two cells beyond the origin.
    /// </summary>
    private void RunRowSplashMode(int pCol, int pRow)
    {
        var mapManager = Singleton<MapDataManager>.Instance;
        var curCol = pCol + 2;
        var curRow = pRow;
        var delayTime = 0f;

        var currentSplashRightCol = -1;
        var currentSplashLeftCol = -1;

        var oriSlot = mapManager.getTileSlot(pCol, pRow);

        var findFirstRow = false;
        if (MapDataManager.IsInBoard(pCol, pRow) && mapManager.IsSplashTile(oriSlot))
        {
            currentSplashRightCol = curCol;
            findFirstRow = true;
        }

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();

            if (!findFirstRow)
            {
                if (mapManager.IsSplashTile(nextSlot))
                {
                    currentSplashRightCol = curCol + 1;
                    findFirstRow = true;
                }
            }

            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);

                if (nextSlot.col == currentSplashRightCol)
                {
                    nextSlot.AddSplashTile();
                    currentSplashRightCol++;
                }

                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            ++curCol;
        }

        curCol = pCol - 2;
        delayTime = 0f;
        findFirstRow = false;

        if (MapDataManager.IsInBoard(pCol, pRow) && mapManager.IsSplashTile(oriSlot))
        {
            currentSplashLeftCol = curCol;
            findFirstRow = true;
        }

        while (MapDataManager.IsInBoard(curCol, curRow))
        {
            var nextSlot = mapManager.getTileSlot(curCol, curRow);
            nextSlot.Lock();

            if (!findFirstRow)
            {
                if (mapManager.IsSplashTile(nextSlot))
                {
                    currentSplashLeftCol = curCol - 1;
                    findFirstRow = true;
                }
            }

            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(__ =>
            {
                nextSlot.LockByTime(GameDefine.TNT_ROCKET_LOCK_TIME);

                if (nextSlot.col == currentSplashLeftCol)
                {
                    nextSlot.AddSplashTile();
                    currentSplashLeftCol--;
                }

                nextSlot.OnDamageBy(this);
            }).AddTo(this);

            if (nextSlot.code.Equals(GameDefine.BLOCK_CUSHION))
            {
                break;
            }

            delayTime += GameDefine.ROCKET_INTERVAL;
            --curCol;
        }
    }

    private void ShakeBoard()
    {
        Singleton<BlockBoard>.Instance.boardShaker.Shake(ShakeType.TNT_X_ROCKET);
    }
}
