/*
 * Per-column spawner. Every FixedUpdate it checks whether it may spawn: the shared lock is off,
 * the level is not finished, its own slot is empty and unlocked, and the previously dropped block
 * has moved more than 0.9 units away. If so, it creates a block at its own position and drops it
 * to the lowest reachable empty slot below. Codes come first from a pending flamingo request, then
 * from the map's preset queue for the column, then from a weighted random pick over the column's
 * drop rates. Start reads _col, which ConnectSlot sets, so the rates loaded are those of the
 * column _col holds at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class BlockSpawner : MonoBehaviour
{    
    protected TileSlot _connectedSlot;
    protected Queue<Block> _queue = new Queue<Block>();

    //PUBLIC_CONSTANT
    public static string SIGNAL_START_CREATE_FLAMINGO = "signal_start_create_flamingo";
    

    [SerializeField]
    public static BLOCK_SPAWNER_STATE   _currentState = BLOCK_SPAWNER_STATE.IDLE;

    protected BlockFactory _blockFactory;

    protected Block _droppingBlock;
    protected int _col;

    protected Queue<string> _defaultDropBlocks = new Queue<string>();
    protected List<BlockCodeAndCount> _dropRates;

    /// <summary>
    /// Set by the flamingo signal for this column and consumed by the next getCode call, so each
    /// request yields one flamingo.
    /// </summary>
    protected bool _isFlamingoRequested;

    Vector3 initPos;

    protected System.Action<int> _flamingoListener;

    void Start()
    {
        _blockFactory = Singleton<BlockFactory>.Instance;
        InitBlockCreationPro();
        AddObserver();
    }

    void OnDestroy()
    {
        SignalManager<int>.RemoveListener(SIGNAL_START_CREATE_FLAMINGO, _flamingoListener);
    }

    /// <summary>
    /// In bring-down mode, listens for flamingo requests that match this column. Otherwise it
    /// clears every listener on that signal. In that case _flamingoListener stays null for the
    /// OnDestroy removal.
    /// </summary>
    void AddObserver()
    {
        
        if (Singleton<IngameDataStorage>.Instance.IsBringDownMode)
        {
            SignalManager<int>.AddListener(SIGNAL_START_CREATE_FLAMINGO , _flamingoListener = (int col) =>
            {
                if(col == _col)
                _isFlamingoRequested = true;
            });
        }
        else
        {
            SignalManager<int>.RemoveAllListener(SIGNAL_START_CREATE_FLAMINGO);
        }
    }
    
    public static void LockByTime()
    {
        _currentState = BLOCK_SPAWNER_STATE.LOCK;
    }

    public static void UnLock()
    {
        _currentState = BLOCK_SPAWNER_STATE.IDLE;
    }

    /// <summary>
    /// Registers itself on the slot, caches the column and the slot's local position, and queues
    /// any preset drop codes for that column.
    /// </summary>
    public void ConnectSlot(TileSlot slot)
    {
        _connectedSlot = slot;
        _connectedSlot.blockSpawner = this;
        _col = _connectedSlot.col;
        initPos = _connectedSlot.transform.localPosition;
        SetDefaultDropBlocks();
    }

    void SetDefaultDropBlocks()
    {
        var defaultBlocks = Singleton<MapDataManager>.Instance.dicDefaultDropBlocks;
        // A column with no preset list keeps an empty queue and goes straight to weighted picks.
        if (defaultBlocks.ContainsKey(_col) == false) return;
        var blocks = defaultBlocks[_col];
        foreach (var code in blocks)
        {
            _defaultDropBlocks.Enqueue(code);
        }
    }

    /// <summary>
    /// Builds an ascending-by-weight copy of the column's rates and their sum into _dropRates and
    /// _totalPercent. GetBlockCodeByPercent reads _blockDropPercents instead.
    /// </summary>
    void SetDropRate()
    {
        var dropRate = Singleton<MapDataManager>.Instance.dicDropRate[_col];
       _dropRates = dropRate.OrderBy(rate => rate.percentage).ToList();
       _totalPercent = 0;
       foreach (var block in _dropRates)
       {
           _totalPercent += block.percentage;
       }
    }

    private void FixedUpdate()
    {
        CheckSpawnAndDrop();
    }

    public void CheckSpawnAndDrop()
    {
        if (CheckSpawnEnable())
        {
            Spawn();
            Drop();
        }
    }

    bool CheckSpawnEnable()
    {
        if (_currentState == BLOCK_SPAWNER_STATE.LOCK || Singleton<GameManager>.Instance.IsLevelFinish) return false;
        if (_connectedSlot == null 
            || _connectedSlot.IsEmpty() == false 
            || _connectedSlot.currentState == TILE_SLOT_STATE.LOCK){
            return false;
        }
        
        // Blocks spawning until the last dropped block has cleared the spawn point, so a new block
        // never overlaps the one before it.
        if (!CheckDropBlockExit()) return false;

        
        return true;
    }

    void Spawn()
    {
        // Spawns only when the spawner's own slot can take a block. An empty code or BLOCK_RANDOM
        // makes this tick spawn nothing.
        if (IsDropEnableTile(_connectedSlot))
        {
            string code = getCode();
            if (string.IsNullOrEmpty(code)||code.Equals(GameDefine.BLOCK_RANDOM))
            {
                return;
            }
            
            var block = _blockFactory.GetBlock(code);
            // Placed under the spawner's parent at the spawner's local position, so it starts in
            // the spawner's own spot.
            block.transform.SetParent(this.transform.parent);
            block.transform.localPosition = this.transform.localPosition;
            _queue.Enqueue(block);
            // Kept so ReplaceSpawnBlock can stack the next block one row interval above a block
            // that has not yet fallen below the spawner.
            _lastSpawnBlock = block.transform;
        }
    }
    
    Transform _lastSpawnBlock;
    
    private void ReplaceSpawnBlock(Block block)
    {
        if (_lastSpawnBlock != null)
        {
            if (_lastSpawnBlock.position.y >= this.transform.position.y)
            {
                Vector3 pos = _lastSpawnBlock.localPosition;
                pos.y += GameDefine.TILE_ROW_INTERVAL;
                block.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// A pending flamingo takes precedence over preset codes, and a preset of BLOCK_RANDOM is
    /// resolved by weighted pick. For example, a preset queue of b1 then BLOCK_RANDOM yields b1,
    /// then a weighted code, then weighted codes from there on.
    /// </summary>
    protected virtual string getCode()
    {
        if (_isFlamingoRequested)
        {
            _isFlamingoRequested = false;
            return GameDefine.BLOCK_FLAMINGO;
        }
        string code = string.Empty;
        if (_defaultDropBlocks.Count > 0)
        {
            code = _defaultDropBlocks.Dequeue();
        }
        else
        {
            code = GetBlockCodeByPercent();
        }
        if (code.Equals(GameDefine.BLOCK_RANDOM))
        {
            return GetBlockCodeByPercent();
        }

        return code;
    }
    
    /// <summary>
    /// Target is found before dequeuing while the spawner slot is still empty. The block's x is
    /// snapped to the spawner column. The spawner slot releases any block and the target slot takes
    /// the new one before the fall starts.
    /// </summary>
    void Drop()
    {
        if (_queue.Count > 0)
        {
            var prevBlock = _droppingBlock;
            var targetTile = FindTargetTile();
            _droppingBlock = _queue.Dequeue();
            var dropPos = _droppingBlock.transform.localPosition;
            dropPos.x = this.transform.localPosition.x;
            _droppingBlock.transform.localPosition = dropPos;
            _connectedSlot.disconnectBlock();
            targetTile.connectBlock(_droppingBlock);
            // The new block inherits the previous dropping block's current velocity so a chain of
            // spawns falls together. The first block of a chain starts from 0.
            float velocity = 0;
            if (prevBlock != null)
            {
                velocity = prevBlock.velocity;
            }
            _droppingBlock.dropModule.SetDrop(targetTile, BLOCK_DROP_DIRECTION.UNDER, velocity);
        }
    }
    
    /// <summary>
    /// Walks from the spawner's own row down to row 0, skipping sleeping tiles, and stops at the
    /// first tile that cannot take a block. For example, with a spawner at row 8, rows 8 to 5 empty
    /// and row 4 occupied, the target is row 5. If nothing is usable, the spawner's slot itself is
    /// returned.
    /// </summary>
    TileSlot FindTargetTile()
    {
       var targetTile = _connectedSlot;

       var mapDataManager = Singleton<MapDataManager>.Instance;
       for (int i = _connectedSlot.row;  i > -1; i--)
       {
           var nextTile = mapDataManager.getTileSlot(_col, i);
           if(nextTile.IsSleep) continue;
           if(!IsDropEnableTile(nextTile))
               break;
           targetTile = nextTile;
       }
        
        return targetTile;
    }

    bool IsDropEnableTile(TileSlot tile)
    {
        // Locked or blocking tiles refuse drops even when empty; otherwise the tile must hold no
        // block.
        if (tile.currentState == TILE_SLOT_STATE.LOCK ||tile.currentState == TILE_SLOT_STATE.BLOCKING) return false;
        
        return tile != null && tile.IsEmpty();
    }



    private int _totalPercent;

    /// <summary>
    /// True when nothing is dropping or the last dropped block has already gone back to the pool.
    /// Otherwise the block must be more than 0.9 units from the spawner.
    /// </summary>
    private bool CheckDropBlockExit() {
        if (_droppingBlock == null || _droppingBlock.IsReturnedPool) return true;
        return MathUtil.GetDistance(transform.position, _droppingBlock.transform.position) > 0.9f;
    }

    string GetRandomBlockCode()
    {
        // The integer Random.Range excludes its upper bound, so this yields b1 through b5.
        return "b" + Random.Range(1, 6);
    }

    private int _creationPercentageTotal = 0;                           //드랍가능한 블럭들의 합
    private List<BlockCodeAndCount> _blockDropPercents;                 //해당 스포너로 드랍블럭들
    /// <summary>
    /// Sums the column's weights and keeps the list in map order, unsorted, for
    /// GetBlockCodeByPercent. A column missing from dicDropRate throws here.
    /// </summary>
    protected void InitBlockCreationPro()
    {
        var dropRate = Singleton<MapDataManager>.Instance.dicDropRate[_col];
        
        foreach (var dropBlock in dropRate)
        {
            _creationPercentageTotal += dropBlock.percentage;
        }

        _blockDropPercents = dropRate;
    }
    
    /// <summary>
    /// Weighted pick. Weights of 30 and 70 give a total of 100; a roll of 0 to 29 selects the
    /// first code. Without a match it falls back to a uniform random entry.
    /// </summary>
    public string GetBlockCodeByPercent()
    {
        int currentSum = 0;
        string blockCode = "";

        // The integer Random.Range already returns an integer in [0, total), so rounding changes
        // nothing. Because rand is always below the total, the loop matches whenever the total is
        // positive. The uniform fallback is reached when every weight is zero.
        int rand = Mathf.RoundToInt(Random.Range(0, _creationPercentageTotal));

        for (int i = 0; i < _blockDropPercents.Count; i++)
        {
            currentSum += _blockDropPercents[i].percentage;

            if (rand < currentSum)
            {
                blockCode = _blockDropPercents[i].code;
                return blockCode;
            }
        }

        if (blockCode == "")
        {
            int randIndex = Random.Range(0, _blockDropPercents.Count); //_blockDropPercents.Count 현재 배열의 길이
            return _blockDropPercents[randIndex].code;

        }

        return "";
    }

   
}
