/*
 * Builds a level's board from the loaded level data. LevelStart creates a hidden TileSlot for
 * every cell and registers each with MapDataManager. It then reads the tile, tile cover,
 * generator, block and block cover strings, in that order. Each string is a '/'-separated list
 * whose entries split on '_'. The order matters: slots must exist before any lookup, and pipes are
 * shaped only after all tiles are placed. The splash goal count comes last because it reads blocks
 * and slot states that the earlier steps set. _mapDataManager is set only in LevelStart, so the
 * spawner, pipe, goal and LevelFinish code depend on LevelStart having run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockPlaceController : MonoBehaviour, IController
{
    [SerializeField]
    public BlockBoard blockBoard;
    [SerializeField]
    public GameObject tile_prefab;
    [SerializeField]
    public BlockSpecDB blockDB;
    [SerializeField]
    public GameObject blockSpawnerPrefab;
    [SerializeField]
    public GameObject specialBlockGaneratorPrefab;

    MapDataManager _mapDataManager;

    /// <summary>
    /// One spawner per column, with list index equal to column; ResetSpawner and
    /// ConnectBlockSpawner index it by column.
    /// </summary>
    List<BlockSpawner> _blockSpawners = new List<BlockSpawner>();
    Dictionary<string, TileSlot> clusteringTargetSlots = new Dictionary<string, TileSlot>();

    void Awake()
    {
    }


    /// <summary>
    /// Places column i's spawner at x = i * TILE_COL_INTERVAL and appends it, so list order matches
    /// column order.
    /// </summary>
    void PlaceBlockSpanwer()
    {
        for(int i = 0;i<GameDefine.MAX_COL;i++)
        {
            GameObject spawner = Instantiate(blockSpawnerPrefab);
            spawner.transform.SetParent(blockBoard.transform);
            spawner.transform.localPosition = new Vector2(i * GameDefine.TILE_COL_INTERVAL, 9);
            _blockSpawners.Add(spawner.GetComponent<BlockSpawner>());
        }
    }

    /// <summary>
    /// Creates MAX_COL * MAX_ROW slots, placing slot (x, y) at (x * TILE_COL_INTERVAL, y *
    /// TILE_ROW_INTERVAL) under the board. Each slot is registered before it is deactivated;
    /// MapAppearAndDisAppearEffect.Show activates slots later.
    /// </summary>
    void placeTilesSlots()
    {
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;

        for (int x=0;x<GameDefine.MAX_COL;x++)
        {
            for(int y=0;y<GameDefine.MAX_ROW;y++)
            {
                float xPos = x * GameDefine.TILE_COL_INTERVAL;
                float yPos = y * GameDefine.TILE_ROW_INTERVAL;
                GameObject tileObject = Instantiate(tile_prefab);
                TileSlot tileSlot = tileObject.GetComponent<TileSlot>();

                Coordi coordi = default(Coordi);
                coordi.col = x;
                coordi.row = y;

                tileSlot.setCoordi(coordi);
                tileObject.transform.SetParent(blockBoard.transform);
                tileObject.transform.localPosition = new Vector2(xPos, yPos);
                mapDataManager.addTileSlot(tileSlot);
                tileObject.gameObject.SetActive(false);
            }
        }
    }

	public void Init() {
		
	}

	public void LevelStart()
    {
        _mapDataManager = Singleton<MapDataManager>.Instance;

        placeTilesSlots();
        PlaceLoadTile();
        PlaceLoadTileCover();
        PlaceLoadSpawner();
        PlaceLoadBlocks();
        PlaceLoadedBlockCover();


        CheckSplashModeGoalTileCount();
    }

    /// <summary>
    /// For each column, scans rows downward from MAX_ROW - 1 and connects that column's spawner to
    /// the first slot that exists and is not asleep. A column with no such slot is left unconnected
    /// here.
    /// </summary>
    private void ResetSpawner()
    {
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;

        for (int x = 0; x < GameDefine.MAX_COL; x++)
        {
            for (int y = GameDefine.MAX_ROW - 1; y >= 0; y--)
            {
                string key = x + "_" + y;
                TileSlot tileSlot = mapDataManager.getTileSlot(x, y);

                if (tileSlot != null)
                {
                    if (tileSlot.currentState != TILE_SLOT_STATE.SLEEP)
                    {
                        _blockSpawners[x].ConnectSlot(tileSlot);
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Entries in general_generator are "col_row". Each one gets its own spawner, placed one unit
    /// above the slot and connected to it. Empty entries, such as the one after a trailing '/', are
    /// skipped.
    /// </summary>
    private void PlaceLoadSpawner()
    {
        string[] generatorInfos = Singleton<IngameDataStorage>.Instance.loadedLevelData.general_generator.Split('/');

        foreach(string infos in generatorInfos)
        {
            if(!string.IsNullOrEmpty(infos))
            {
                string[] values = infos.Split('_');
                string colString = values[0];
                string rowString = values[1];



                TileSlot slot = _mapDataManager.getTileSlot(int.Parse(colString), int.Parse(rowString));

                Vector3 pos = slot.transform.localPosition;

                GameObject spawner = Instantiate(blockSpawnerPrefab);
                spawner.transform.SetParent(blockBoard.transform);
                spawner.transform.localPosition = new Vector2(pos.x, pos.y + 1);
                
                spawner.GetComponent<BlockSpawner>().ConnectSlot(slot);

                

                // The FX_Generator effect is offset one unit up from the slot, matching the
                // spawner's offset.
                if(Singleton<IngameDataStorage>.Instance.IsBringDownMode)
                {
                    Component generatorEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_Generator");
                    GameObjectUtil.SetParentWithZeroPos(generatorEffect.transform, slot.transform);
                    generatorEffect.transform.localPosition = new Vector2(0, 1);
                }
            }
        }
    }

    /// <summary>
    /// block_data holds one entry per existing slot, in this loop's column-then-row order. The
    /// cursor moves only for slots that exist: if (0,0) and (0,2) exist but (0,1) does not,
    /// blockData[1] goes to (0,2). Empty entries still use up their index.
    /// </summary>
    private void PlaceLoadBlocks()
    {
        int cursor = 0;
        string[] blockData = Singleton<IngameDataStorage>.Instance.loadedLevelData.block_data.Split('/');
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;

        List<TileSlot> randomSlots = new List<TileSlot>();

        for (int x = 0; x < GameDefine.MAX_COL; x++)
        {
            for (int y = 0; y < GameDefine.MAX_ROW; y++)
            {
                TileSlot slot = mapDataManager.getTileSlot(x, y);

                if (slot != null)
                {
                    // Cleared here so that CheckBottomSlot can mark each column's bottom slot
                    // afresh.
                    slot.isBottom = false;

                    string value = blockData[cursor];

                    if (!string.IsNullOrEmpty(value))
                    {
                        // These two entries only set the slot's state and place no block. Because
                        // continue skips the shared cursor++ below, each branch advances the
                        // cursor itself.
                        if (value.Equals("bla"))
                        {
                            slot.Lock();
                            cursor++;
                            continue;
                        }
                        else if (value.Equals("0"))
                        {
                            slot.Blocking();
                            cursor++;
                            continue;
                        }
                        else
                        {
                            Block block = null;

                            // Random entries get no block yet; their slots are collected and
                            // handed to RandomBlockPlaceController after the scan.
                            if (value.Equals(GameDefine.BLOCK_RANDOM))
                            {
                                randomSlots.Add(slot);
                            }
                            else
                            {
                                block = Singleton<BlockFactory>.Instance.GetBlockOnLevelStart(value);
                                slot.AddBlock(block);

                                if (block.code != "0")
                                {
                                    AddExtraBlock(block.code);
                                }
                            }

                        }
                    }

                    cursor++;
                }
            }
        }

        PlaceRandomBlocks( randomSlots);
    }

    RandomBlockPlaceController _randomBlockPlaceController;

    void PlaceRandomBlocks(List<TileSlot> randoms)
    {
        _randomBlockPlaceController = new RandomBlockPlaceController(randoms);
    }

    /// <summary>
    /// Entries in tile are "col_row_code". The splash code goes to AddSplashTile without creating a
    /// tile object. Other codes come from TileFactory; hide-goal tiles go through
    /// AddTileModeGoalTile and all others through AddTile.
    /// </summary>
    private void PlaceLoadTile()
    {
        string[] tileData = Singleton<IngameDataStorage>.Instance.loadedLevelData.tile.Split('/');
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;
        Vector2 Pos = new Vector2(0, 0);
        List<Tile> mixTiles = new List<Tile>();

        bool isBringdownMode = Singleton<IngameDataStorage>.Instance.IsBringDownMode;
        for (int i = 0; i < tileData.Length; i++)
        {
            string infos = tileData[i];
            char[] separator = { '_' };

            if (!string.IsNullOrEmpty(infos))
            {
                string[] values = infos.Split(separator);
                string colString = values[0];
                string rowString = values[1];
                string code = values[2];



                TileSlot slot = mapDataManager.getTileSlot(int.Parse(colString), int.Parse(rowString));
                if (code.Equals(GameDefine.TILE_SPLASH_CODE))
                {
                    slot.AddSplashTile();
                }
                else
                {
                    var tile = Singleton<TileFactory>.Instance.GetTileByName(code);
                    if (tile is TileHideGoal) {
                        slot.AddTileModeGoalTile(tile as TileHideGoal);
                    }
                    else
                    {
                        slot.AddTile(tile);
                    }
                    

                    if (tile is TileWater)
                    {
                        _waterTiles.Add(tile);
                    }


                    // A pipe's slot is put to sleep, and the pipe is kept so PlacePipes can shape
                    // it once every tile exists.
                    if (tile is TilePipe)
                    {
                        slot.Sleep();
                        _pipeTiles.Add(tile);
                    }
                }
            }
        }

        PlacePipes();
    }


    List<Tile> _waterTiles = new List<Tile>();
    List<Tile> _pipeTiles = new List<Tile>();
    /// <summary>
    /// Picks each pipe's piece by checking the slots at row + 1 and row - 1. No pipe in either
    /// gives ONLY, pipes in both give MID, none at row + 1 gives TOP, and otherwise BOT. A missing
    /// neighbour slot counts as no pipe. With pipes at rows 3, 4 and 5 of one column, row 5 becomes
    /// TOP, row 4 MID and row 3 BOT.
    /// </summary>
    private void PlacePipes()
    {
        if (_pipeTiles.Count == 0) return;

        for(int i = 0;i< _pipeTiles.Count;i++)
        {
            TilePipe tilePipe = _pipeTiles[i] as TilePipe;
            TileSlot slot = tilePipe.GetConnectedSlot();

            TileSlot topSlot = _mapDataManager.getTileSlot(slot.col, slot.row + 1);
            TileSlot botSlot = _mapDataManager.getTileSlot(slot.col, slot.row -1);

            TilePipe topPipeTile = null;
            TilePipe botPipeTile = null;

            if (GameObjectUtil.ISNotNull(topSlot))
            {
                topPipeTile = topSlot.GetConnectedTile() as TilePipe;
            }

            if (GameObjectUtil.ISNotNull(botSlot))
            {
                botPipeTile = botSlot.GetConnectedTile() as TilePipe;
            }


            if (GameObjectUtil.ISNull(topPipeTile) && GameObjectUtil.ISNull(botPipeTile))
            {
                tilePipe.SetVerticalPosition(TILE_PIPE_POS.ONLY);
            }
            else if (GameObjectUtil.ISNotNull(topPipeTile) && GameObjectUtil.ISNotNull(botPipeTile))
            {
                tilePipe.SetVerticalPosition(TILE_PIPE_POS.MID);
            }
            else if (GameObjectUtil.ISNull(topPipeTile))
            {
               tilePipe.SetVerticalPosition(TILE_PIPE_POS.TOP);
            }
            else
            {
                tilePipe.SetVerticalPosition(TILE_PIPE_POS.BOT);
            }
                


        }
    }

    /// <summary>
    /// Hides the water tiles and stretches one FX_BringdownWater effect over their columns. With
    /// water at columns 2 to 4 and rows 0 to 1: xLengh = 3, xScale = 3 / 9 ≈ 0.33, xCenter = 1.5 +
    /// 2 - 0.5 = 3 and yCenter = 1 - 0.5 = 0.5. Only the x scale changes.
    /// </summary>
    public void PlaceBringdownWaterEffect()
    {
        if (_waterTiles.Count == 0) return;

        int minrow = 9;
        int maxrow = 0;

        int mincol = 9;
        int maxcol = 0;
        for (int i = 0; i < _waterTiles.Count; i++)
        {
            Tile tile = _waterTiles[i];
            tile.gameObject.SetActive(false);

            if(tile.row > maxrow)
            {
                maxrow = tile.row;
            }

            if(tile.row< minrow)
            {
                minrow = tile.row;
            }


            if (tile.col > maxcol)
            {
                maxcol = tile.col;
            }

            if (tile.col < mincol)
            {
                mincol = tile.col;
            }
        }

        int xLengh = maxcol - mincol + 1;
        int yLengh = maxrow - minrow;

        float xScale = (float)xLengh / 9f;
        float yScale = (float)yLengh / 1.0f;

        float xCenter = ((float)xLengh * 0.5f) + mincol - 0.5f;
        float yCenter = maxrow - 0.5f;

   


        Component waterEffect = Singleton<EffectFactory>.Instance.GetEffectByName("FX_BringdownWater");
        waterEffect.transform.SetParent(Singleton<BlockBoard>.Instance.transform);
        waterEffect.transform.localScale = new Vector3(xScale, 1, 1);
        waterEffect.transform.localPosition = new Vector2(xCenter, yCenter);
    }


    /// <summary>
    /// In splash mode, each slot without a splash tile adds one to the goal. Slots holding a
    /// toaster block, blocking slots and sleeping slots are left out. For example, one splash slot,
    /// one blocking slot and two plain slots give a goal of 2.
    /// </summary>
    private void CheckSplashModeGoalTileCount()
    {
        if (Singleton<IngameDataStorage>.Instance.IsSpashMode)
        {
            int goal = 0;

            foreach (TileSlot ts in _mapDataManager.GetAllSlots())
            {
                Tile tile = ts.GetConnectedTile();

                if (GameObjectUtil.ISNull(tile) || !tile.code.Equals(GameDefine.TILE_SPLASH_CODE))
                {
                    if(!(ts.getBlock() is BlockToaster) && ts.currentState != TILE_SLOT_STATE.BLOCKING && ts.currentState != TILE_SLOT_STATE.SLEEP)//토스터 체크
                    {
                        goal++;
                    }
                }
            }

            Singleton<IngameDataStorage>.Instance.SetSplashGoalCount(goal);

        }
    }

    /// <summary>
    /// Entries in tile_cover_data are "col_row_code". Each becomes a TileFactory tile added as that
    /// slot's cover; empty entries are skipped.
    /// </summary>
    private void PlaceLoadTileCover()
    {
        string[] tileCoverData = Singleton<IngameDataStorage>.Instance.loadedLevelData.tile_cover_data.Split('/');
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;
        Vector2 Pos = new Vector2(0, 0);
        for (int i = 0; i < tileCoverData.Length; i++)
        {
            string infos = tileCoverData[i];
            char[] separator = { '_' };

            if (!string.IsNullOrEmpty(infos))
            {
                string[] values = infos.Split(separator);
                string colString = values[0];
                string rowString = values[1];
                string code = values[2];
                

                TileSlot slot = mapDataManager.getTileSlot(int.Parse(colString), int.Parse(rowString));
                Tile tile = Singleton<TileFactory>.Instance.GetTileByName(code);

                slot.AddTileCover(tile);
            }
        }


    }

    /// <summary>
    /// Tallies blocks by code: the codes b1, b1, b2 leave {b1: 2, b2: 1}.
    /// </summary>
    private void AddExtraBlock(string code)
    {
        if (!_dicExtraBlock.ContainsKey(code))
        {
            _dicExtraBlock[code] = 0;
        }
        _dicExtraBlock[code]++;
    }

    Dictionary<string, int> _dicExtraBlock = new Dictionary<string, int>();

    /// <summary>
    /// Connects a hide-cover tile, parented at the slot's origin, to each of the slots at columns
    /// 5, 6 and 7 of row 5.
    /// </summary>
    void PlaceTileModeCover()
    {
        for (int i = 0; i < 3; i++)
        {
            TileSlot slot = Singleton<MapDataManager>.Instance.getTileSlot(5+i, 5);
            Tile tile = Singleton<TileFactory>.Instance.GetTileByName(GameDefine.TILE_HIDE_COVER_CODE);
            tile.transform.SetParent(slot.transform);
            tile.transform.localPosition = new Vector2(0, 0);
            slot.ConnectTile(tile);
        }
    }

    /// <summary>
    /// Fills every cell with a random block. Random.Range with int bounds excludes the upper bound,
    /// so codes run from b1 to b6.
    /// </summary>
    void placeBlocks()
    {
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;
        BlockFactory blockFactory = Singleton<BlockFactory>.Instance;


        for (int x = 0; x < GameDefine.MAX_COL; x++)
        {
            for (int y = 0; y < GameDefine.MAX_ROW; y++)
            {
                string index = "b" + Random.Range(1, 7);

                Block block = blockFactory.GetBlock(index);
                TileSlot slot = mapDataManager.getTileSlot(x, y);
                block.transform.SetParent(slot.transform);
                block.transform.localPosition = Vector2.zero;
                slot.connectBlock(block);
            }
        }
    }


    /// <summary>
    /// Entries in block_cover_data are "col_row_code". An entry with a single field, such as the
    /// empty one after a trailing '/', is skipped.
    /// </summary>
    private void PlaceLoadedBlockCover()
    {
        string[] covers = Singleton<IngameDataStorage>.Instance.loadedLevelData.block_cover_data.Split('/');
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;

        foreach (string coverInfo in covers)
        {
            string[] values = coverInfo.Split('_');
            if(values.Length > 1)
            {
                int x = int.Parse(values[0]);
                int y = int.Parse(values[1]);
                string code = values[2];

                Block block = Singleton<BlockFactory>.Instance.GetBlock(code);
                mapDataManager.getTileSlot(x, y).AddBlockCover(block);
            }
        }

    }


    /// <summary>
    /// Connects each column's spawner to that column's slot at row CURRENT_MAX_ROW.
    /// </summary>
    void ConnectBlockSpawner()
    {
        for (int i = 0; i < GameDefine.MAX_COL; i++)
        {
            BlockSpawner spawner = _blockSpawners[i];
            TileSlot slot = _mapDataManager.getTileSlot(i, GameDefine.CURRENT_MAX_ROW);
            spawner.ConnectSlot(slot);
        }
    }

    /// <summary>
    /// In each column, marks the first existing, non-sleeping slot from row 0 upward as the bottom,
    /// then moves on to the next column.
    /// </summary>
    public void CheckBottomSlot()
    {
        MapDataManager mapDataManager = Singleton<MapDataManager>.Instance;
        for (int x = 0; x < GameDefine.MAX_COL; x++)
        {
            for (int y = 0; y < GameDefine.MAX_ROW; y++)
            {
                TileSlot slot = mapDataManager.getTileSlot(x, y);

                if (slot != null)
                {
                    if (slot.currentState != TILE_SLOT_STATE.SLEEP)
                    {
                        slot.isBottom = true;
                        break;
                    }
                }
            }
        }
    }

    void SaveToPoolExtraBlocks()
    {

    }

	/// <summary>
	/// Destroys the block on every slot; the slots themselves stay.
	/// </summary>
	public void LevelFinish()
    {
		foreach(TileSlot s in _mapDataManager._mapTileSlot1D)
        {
			s.DestroyBlock();
        }
    }

}
