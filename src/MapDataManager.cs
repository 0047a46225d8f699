/*
 * Holds the board's tile slots twice: as a flat list for whole-board scans and as a
 * column-then-row dictionary for coordinate lookups, both filled by addTileSlot. getTileSlot
 * bounds-checks coordinates through IsInBoard. The neighbour queries for four sides, eight around,
 * 2x2 squares and six hex neighbours are built on getTileSlot. Other methods filter slots by block
 * kind or state, order them, lock or unlock them in bulk and decide whether a block may take part
 * in a match.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class MapDataManager : Singleton<MapDataManager>
{
    /// <summary>
    /// Kept in addTileSlot order; GetAllSlots returns this same list object, so a caller changing
    /// it changes the board's own list.
    /// </summary>
    public List<TileSlot> _mapTileSlot1D = new List<TileSlot>();

    public int dropGeneralBlockTotalPercent = 0;

    public List<BlockCodeAndCount> allDropBlockCodeAndCount = new List<BlockCodeAndCount>();

    public List<string> allDropBlocks = new List<string>();
    public Dictionary<int, List<BlockCodeAndCount>> dicDropRate = new Dictionary<int, List<BlockCodeAndCount>>();
    public Dictionary<int, List<string>> dicDefaultDropBlocks = new Dictionary<int, List<string>>();

    /// <summary>
    /// Outer key is the column, inner key the row.
    /// </summary>
    private Dictionary<int, Dictionary<int, TileSlot>> _mapTileSlotDictionary = new Dictionary<int, Dictionary<int, TileSlot>>();

    //잼 수거용
    public int JackBoxCount = 0;

    public List<TileSlot> GetAllSlots()
    {
        return _mapTileSlot1D;
    }

    public bool IsSplashTile(TileSlot slot)
    {
        // Outside splash mode the answer is false. Inside it, a slot counts when its connected
        // tile is a TileSplash and its block is not a BlockObstacle; a null block passes that
        // second test, since an is check is false for null.
        if (Singleton<IngameDataStorage>.Instance.IsSpashMode)
        {
            if (slot == null)
            {
                Debug.Log("asdgsgads");
            }
            var bIsSplash = slot.GetConnectedTile() is TileSplash;
            var bBlock = !(slot.getBlock() is BlockObstacle);

            return bIsSplash && bBlock;
        }

        return false;
    }

    public List<TileSlot> GetObstacleSlots()
    {
        List<TileSlot> ret = new List<TileSlot>();

        foreach (var slot in this._mapTileSlot1D)
        {
            // Empty slots are skipped even when covered; a non-empty slot is added once, either
            // for an obstacle block or for having a cover.
            if (slot.IsEmpty()) continue;

            if (slot.getBlock() is BlockObstacle)
            {
                ret.Add(slot);
            }
            else if (slot.GetCover() != null)
            {
                ret.Add(slot);
            }
        }

        return ret;
    }


    public List<TileSlot> GetAllGeneralBlockTiles()
    {
        List<TileSlot> ret = new List<TileSlot>();

        foreach (var tile in _mapTileSlot1D)
        {
            // Sleeping slots and empty slots never count.
            if (tile.currentState == TILE_SLOT_STATE.SLEEP) continue;

            var block = tile.getBlock();
            if (tile.IsEmpty() == false && block is GeneralBlock)
            {
                ret.Add(tile);
            }
        }

        return ret;
    }

    public List<TileSlot> GetAllSpecialBlockTiles()
    {
        List<TileSlot> ret = new List<TileSlot>();
        foreach (var tile in _mapTileSlot1D)
        {
            // Same filtering as the general-block query, keeping SpecialBlock instead.
            if (tile.currentState == TILE_SLOT_STATE.SLEEP) continue;

            var block = tile.getBlock();
            if (tile.IsEmpty() == false && block is SpecialBlock)
            {
                ret.Add(tile);
            }
        }

        return ret;
    }

    /// <summary>
    /// Visits rows from CURRENT_MIN_ROW upward for MAX_ROW rows, and in each row columns from
    /// CURRENT_MAX_COL downward for MAX_COL columns, keeping the cells found in targets. With, say,
    /// CURRENT_MIN_ROW 0, MAX_ROW 3, CURRENT_MAX_COL 2 and MAX_COL 3, the order is (2,0), (1,0),
    /// (0,0), (2,1) and so on. Targets outside that window are dropped, and each cell is added at
    /// most once.
    /// </summary>
    public List<TileSlot> SortByLeftTop(List<TileSlot> targets)
    {
        List<TileSlot> ret = new List<TileSlot>();

        int maxRowLoop = GameDefine.CURRENT_MIN_ROW + GameDefine.MAX_ROW;
        int maxColLoop = GameDefine.CURRENT_MAX_COL - GameDefine.MAX_COL;

        for (var row = GameDefine.CURRENT_MIN_ROW; row < maxRowLoop; row++)
        {
            for (var col = GameDefine.CURRENT_MAX_COL; col > maxColLoop; col--)
            {
                TileSlot slot = getTileSlot(col, row);
                if (targets.Contains(slot))
                {
                    ret.Add(slot);
                }
            }
        }

        return ret;
    }

    public void addTileSlot(TileSlot tileSlot)
    {
        // Columns are created on first use; a second slot at the same col and row replaces the
        // dictionary entry but is still appended to the flat list.
        if (_mapTileSlotDictionary.ContainsKey(tileSlot.col) == false)
        {
            _mapTileSlotDictionary[tileSlot.col] = new Dictionary<int, TileSlot>();
        }

        _mapTileSlotDictionary[tileSlot.col][tileSlot.row] = tileSlot;
        _mapTileSlot1D.Add(tileSlot);
    }

    /// <summary>
    /// col,row로 슬롯 가져오기
    /// </summary>
    /// <param name="col">가져올 col값</param>
    /// <param name="row">가져올 row값</param>
    /// <returns>찾은 슬롯 오브젝트(slot.cs)</returns>
    public TileSlot getTileSlot(int col, int row)
    {
        // Only the column key is checked, so once a column exists it must hold every in-board row
        // that is asked for; otherwise the inner indexer throws.
        return IsInBoard(col, row) && _mapTileSlotDictionary.ContainsKey(col) ? _mapTileSlotDictionary[col][row] : null;
    }

    public List<TileSlot> GetRightUnderClockWiseTile(TileSlot tile, List<TileSlot> result)
    {
        // Offsets are (col, row) pairs applied to the tile in this order.
        Coordi[] offsets = new Coordi[3]
        {
            new Coordi(1, 0),
            new Coordi(1, -1),
            new Coordi(0, -1)
        };

        return Get2By2TilesByDirection(offsets, tile, result);
    }

    public List<TileSlot> GetLeftUnderClockWiseTile(TileSlot tile, List<TileSlot> result)
    {
        Coordi[] offsets = new Coordi[3]
        {
            new Coordi(0, -1),
            new Coordi(-1, -1),
            new Coordi(-1, 0)
        };

        return Get2By2TilesByDirection(offsets, tile, result);
    }

    public List<TileSlot> GetLeftTopClockWiseTile(TileSlot tile, List<TileSlot> result)
    {
        Coordi[] offsets = new Coordi[3]
        {
            new Coordi(-1, 0),
            new Coordi(-1, 1),
            new Coordi(0, 1)
        };

        return Get2By2TilesByDirection(offsets, tile, result);
    }

    public List<TileSlot> GetRightTopClockWiseTile(TileSlot tile, List<TileSlot> result)
    {
        Coordi[] offsets = new Coordi[3]
        {
            new Coordi(0, 1),
            new Coordi(1, 1),
            new Coordi(1, 0)
        };

        return Get2By2TilesByDirection(offsets, tile, result);
    }


    List<TileSlot> Get2By2TilesByDirection(Coordi[] coordis, TileSlot tile, List<TileSlot> result)
    {
        // The caller's list is cleared and reused, so an earlier result is overwritten; for tile
        // (3,4) with the right-under offsets it receives the tile, then (4,4), (4,3) and (3,3)
        // through AddUnique. Off-board coordinates reach getTileSlot, which returns null for them.
        result.Clear();
        result.AddUnique(tile);

        for (int i = 0; i < coordis.Length; i++)
        {
            var offset = coordis[i];
            var targetCol = offset.col + tile.col;
            var targetRow = offset.row + tile.row;
            var slot = getTileSlot(targetCol, targetRow);
            result.AddUnique(slot);
        }

        return result;
    }

    public List<TileSlot> getTileSlot4Dir(TileSlot tile)
    {
        List<TileSlot> _tile4Dir = new List<TileSlot>(4);
        //slot에서 col-1, col+1, row-1, row+1을 해서 주변 슬롯 검색
        for (int col = -1; col < 2; col++)
        {
            for (int row = -1; row < 2; row++)
            {
                //col과 row에 0이 들어가면 가운데가 됨으로 배제 .
                if (Mathf.Abs(col + row) == 1)
                {
                    int _col = tile.col + col;
                    int _row = tile.row + row;
                    if (IsInBoard(_col, _row))
                    {
                        TileSlot aroundSlot = getTileSlot(_col, _row);
                        _tile4Dir.AddUnique(aroundSlot);
                    }
                }
            }
        }

        return _tile4Dir;
    }

    public List<TileSlot> getAround8TileSlot(TileSlot tile)
    {
        // A fixed ring of eight offsets starting at (-1,1), so neighbours come back in that order,
        // with off-board cells skipped.
        Coordi[] indices = new Coordi[]
        {
            new Coordi(-1, 1),
            new Coordi(0, 1),
            new Coordi(1, 1),
            new Coordi(1, 0),
            new Coordi(1, -1),
            new Coordi(0, -1),
            new Coordi(-1, -1),
            new Coordi(-1, 0)
        };

        List<TileSlot> _tileAround = new List<TileSlot>(8);
        for (var i = 0; i < indices.Length; i++)
        {
            Coordi index = indices[i];
            int col = tile.col + index.col;
            int row = tile.row + index.row;

            if (IsInBoard(col, row))
            {
                TileSlot aroundSlot = getTileSlot(col, row);
                _tileAround.AddUnique(aroundSlot);
            }
        }

        return _tileAround;
    }


    public List<TileSlot> GetAroundSixSlots(int col, int row)
    {
        // Column parity picks the hex pattern; for col 2, row 5 the result is (1,5), (1,6), (2,4),
        // (2,6), (3,5), (3,6), and for col 3, row 5 it is (2,4), (2,5), (3,4), (3,6), (4,4),
        // (4,5).
        if (col % 2 == 0)
        {
            return aroundSlotsEvenCol(col, row);
        }

        return aroundSlotsOddCol(col, row);
    }

    private List<TileSlot> aroundSlotsOddCol(int col, int row)
    {
        var mapDataManager = Singleton<MapDataManager>.Instance;
        TileSlot tempSlot;
        List<TileSlot> _allAroundSixSlots = new List<TileSlot>(6);

        for (int i = -1; i <= 1; i++)
        {
            for (int k = -1; k <= 1; k++)
            {
                // Skips the centre and the row+1 cells of the side columns, so side neighbours sit
                // at row-1 and row; slots are added with Add, not AddUnique.
                if ((i == -1 && k == 1) || (i == 1 && k == 1) || (i == 0 && k == 0))
                {
                }
                else
                {
                    int tempCol = col + i;
                    int tempRow = row + k;

                    if (IsInBoard(tempCol, tempRow))
                    {
                        tempSlot = mapDataManager.getTileSlot(tempCol, tempRow);
                        _allAroundSixSlots.Add(tempSlot);
                    }
                }
            }
        }

        return _allAroundSixSlots;
    }

    private List<TileSlot> aroundSlotsEvenCol(int col, int row)
    {
        var mapDataManager = Singleton<MapDataManager>.Instance;
        TileSlot tempSlot;
        List<TileSlot> _allAroundSixSlots = new List<TileSlot>(6);

        for (int i = -1; i <= 1; i++)
        {
            for (int k = -1; k <= 1; k++)
            {
                // Skips the centre and the row-1 cells of the side columns, so side neighbours sit
                // at row and row+1.
                if ((i == -1 && k == -1) || (i == 1 && k == -1) || (i == 0 && k == 0))
                {
                }
                else
                {
                    int tempCol = col + i;
                    int tempRow = row + k;

                    if (IsInBoard(tempCol, tempRow))
                    {
                        tempSlot = mapDataManager.getTileSlot(tempCol, tempRow);
                        _allAroundSixSlots.Add(tempSlot);
                    }
                }
            }
        }

        return _allAroundSixSlots;
    }


    public void AllSlotLock()
    {
        for (var i = 0; i < _mapTileSlot1D.Count; i++)
        {
            var slot = _mapTileSlot1D[i];
            // Only NORMAL slots are locked; slots in any other state are left untouched, and
            // unlocking follows the same rule.
            if (slot.currentState == TILE_SLOT_STATE.NORMAL)
            {
                slot.Lock();
            }
        }
    }

    public void AllSlotUnLock()
    {
        for (var i = 0; i < _mapTileSlot1D.Count; i++)
        {
            var slot = _mapTileSlot1D[i];
            if (slot.currentState == TILE_SLOT_STATE.NORMAL)
            {
                slot.UnLock();
            }
        }
    }

    /// <summary>
    /// 블록이 null스킬 유무, 커버가 null여부, 커버 스킬 유무, 블락이 있는경우
    /// </summary>
    /// <param name="block">확인할 블락 정보</param>
    /// <returns>매칭 가능 여부</returns>
    public bool CanMatchingBlock(Block block)
    {
        // A block can match only if it exists, its spec allows matching and, when it has a cover,
        // the cover's spec allows matching too; having no cover does not prevent matching.
        if (GameObjectUtil.ISNull(block) == true)
        {
            return false;
        }

        if (block.GetSpecData().ISMatchingBlock == false)
        {
            return false;
        }

        var cover = block.GetBlockCover();
        if (GameObjectUtil.ISNull(cover) == false)
        {
            if (cover.GetSpecData().ISMatchingBlock == false)
            {
                return false;
            }
        }

        return true;
    }


    public Block GetBlockFromTile(TileSlot tile)
    {
        Block ret = null;

        // A null tile yields null instead of throwing.
        if (tile != null)
        {
            ret = tile.getBlock();
        }

        return ret;
    }

    public static bool IsGeneralBlockCode(string code)
    {
        // Exact, case-sensitive match against b1 to b7; the array is rebuilt on every call.
        String[] known_block_code = new String[7]
        {
            "b1",
            "b2",
            "b3",
            "b4",
            "b5",
            "b6",
            "b7"
        };
        return Array.IndexOf(known_block_code, code) > -1;
    }

    public static bool IsInBoard(int col, int row)
    {
        // Pure bounds test against constants: valid columns are 0 to MAX_COL-1 and rows 0 to
        // MAX_ROW-1, whether or not a slot was ever added there.
        if (col < 0 || row < 0 || col >= GameDefine.MAX_COL || row >= GameDefine.MAX_ROW)
        {
            return false;
        }

        return true;
    }
}
