/*
 * Drives one block's fall across the tile grid, frame by frame. While the block is idle and
 * droppable, OnUpdate first looks for a destination straight down; if there is none, it tries a
 * diagonal slide left or right in random order. SetDrop moves the block's slot ownership to the
 * destination at once and records the target position. MoveDrop then animates the transform toward
 * it with accelerating velocity, pausing on lock tiles and adjusting on contact with nearby
 * blocks. On arrival it checks again for a further drop, and only when none exists enters a damped
 * bounce that finally reparents the block under its slot and returns to IDLE.
 */
using System;
using UnityEngine;

using UniRx;
using Random = UnityEngine.Random;
public class BlockDropModule3
{
    /// <summary>
    /// Only IDLE lets DropEnable start a new search; DROP means travelling toward _destPos, BOUNCE
    /// means settling after arrival, and SetDrop ignores requests while PAUSE.
    /// </summary>
    public BLOCK_DROP_STATE currentDropState = BLOCK_DROP_STATE.IDLE;
    public float dropSpeed = GameDefine.DROP_SPEED;
    /// <summary>
    /// Chooses which axis MoveDrop advances and which neighbour GetNextStepTileOnDrop inspects;
    /// GetNextStepTileOnDrop treats any value other than UNDER or RIGHT as left.
    /// </summary>
    public BLOCK_DROP_DIRECTION _drop_direction = BLOCK_DROP_DIRECTION.UNDER;

    #region private fields
    private Block _connectedBlock;
    /// <summary>
    /// Multiplier on the per-frame displacement during DROP only; the BOUNCE branch moves without
    /// it.
    /// </summary>
    private float defaultSpeed = 1.2f;
    /// <summary>
    /// Local position of the destination slot. The block is reparented to that slot's parent in
    /// SetDrop, so both positions are in the same space.
    /// </summary>
    private Vector2 _destPos;
    private TileSlot _destTileSlot;
    private MapDataManager _mapDataManager;
    private Vector3 _lastDropPos;
    private int _bounceCount = 0;
    /// <summary>
    /// Downward speed; positive values fall. During BOUNCE the sign flip at landing makes the block
    /// rise until Drop_ACC, added every frame, brings it back down.
    /// </summary>
    public float velocity = 0f;
    /// <summary>
    /// Reused buffer filled by GetCurrentCoordiOnDrop on each DROP frame.
    /// </summary>
    private Coordi _currentCoordiOnDrop = new Coordi();
    /// <summary>
    /// Once set, CheckBasicDirectionDrop returns false at once, so the block stops falling straight
    /// down until OnReturnToPool clears it; diagonal checks still run.
    /// </summary>
    private bool _foundWater = false;
    private Block _lastDropBlock = null;
    #endregion

    /// <summary>
    /// Binds the module to one block for its lifetime and caches the map manager, though several
    /// methods fetch the singleton again.
    /// </summary>
    public BlockDropModule3 (Block block)
    {
        _connectedBlock = block;
        _mapDataManager = Singleton<MapDataManager>.Instance;
    }
    /// <summary>
    /// The search runs before the move, so a drop found this frame already advances in the same
    /// call.
    /// </summary>
    public void OnUpdate ()
    {
        if (DropEnable())
        {
		    CheckDrop();
        }
		MoveDrop ();
    }

    /// <summary>
    /// Returns true when a drop was started or a LOCK tile was met below. Straight down always
    /// wins. The coin flip only picks which side is tried first, and || tries the second side only
    /// if the first declined; with both diagonals open, each side is chosen about half the time.
    /// </summary>
    private bool CheckDrop()
    {
        if(!CheckBasicDirectionDrop())
        {
            if (Random.Range(0, 2) == 0)
            {
                return (LeftSideDropCheck() || RightSideDropCheck());
            }
            else
            {
                return (RightSideDropCheck() || LeftSideDropCheck());
            }
        }
        return true;
    }

    private void MoveDrop ()
    {
        // A block detached from its slot cannot move; forcing IDLE here lets DropEnable reconsider
        // it once it has a slot again.
        if(_connectedBlock == null || _connectedBlock.getConnectedSlot() == null) 
        {
            currentDropState = BLOCK_DROP_STATE.IDLE;
            return;
        }
        if(currentDropState == BLOCK_DROP_STATE.DROP)
        {
            // The coordinate comes from the transform, not the logical slot, which already points
            // at the destination. A LOCK tile one step ahead halts movement for this frame while
            // the state stays DROP.
            GetCurrentCoordiOnDrop();
            if (IsNextTileOpenOnDrop() == false)
            {
                velocity = 0;
                return;
            }
            Vector2 pos = _connectedBlock.transform.localPosition;
            _lastDropPos = pos;
            // Example: velocity 10, fixedDeltaTime 0.02 and defaultSpeed 1.2 move the block down
            // 0.24 units this frame.
            pos.y += velocity * -1 * Time.fixedDeltaTime * defaultSpeed;

            if(_drop_direction == BLOCK_DROP_DIRECTION.LEFT)
            {
                pos.x += velocity * -1 * Time.fixedDeltaTime * defaultSpeed;
                // Diagonal moves advance x and y by the same amount, so either axis may arrive
                // first. Clamping x once either one reaches its target keeps the block from
                // overshooting sideways.
                if (pos.x <= _destPos.x || pos.y <= _destPos.y)
                {
                    pos.x = _destPos.x;
                }
            }
            else if(_drop_direction == BLOCK_DROP_DIRECTION.RIGHT)
            {
                pos.x += velocity * Time.fixedDeltaTime * defaultSpeed;
                if (pos.x >= _destPos.x || pos.y <= _destPos.y)
                {
                    pos.x = _destPos.x;
                }
            }
            _connectedBlock.transform.localPosition = pos;
            // Acceleration is added after moving, so a drop begun from rest does not move on its
            // first frame.
            velocity += Singleton<IngameConfig>.Instance.Drop_ACC;
           
            if (_drop_direction == BLOCK_DROP_DIRECTION.UNDER)
            {
                if (velocity >= Singleton<IngameConfig>.Instance.DROP_MAX_SPEED)
                {
                    velocity = Singleton<IngameConfig>.Instance.DROP_MAX_SPEED;
                }
            }
            else
            {
                // Diagonal slides are capped at 70% of DROP_MAX_SPEED; for example, a maximum of
                // 20 gives 14.
                if(velocity >= Singleton<IngameConfig>.Instance.DROP_MAX_SPEED * 0.7f)
                {
                    velocity = Singleton<IngameConfig>.Instance.DROP_MAX_SPEED * 0.7f;
                }
            }
           

            // Arrival is judged on y alone; for diagonal moves x has already been clamped above.
            if (_connectedBlock.transform.localPosition.y <= _destPos.y)
            {
                _connectedBlock.transform.localPosition = _destPos;
                // If another drop opens from the new slot, CheckDrop has already called SetDrop,
                // so the block keeps falling at its current speed instead of bouncing. A block
                // returned to the pool is left as it is.
                if (CheckDrop() || _connectedBlock.IsReturnedPool) return;    // 추가 Drop할 수 있는지 체크하기
                currentDropState = BLOCK_DROP_STATE.BOUNCE;
                // COLLISION_VELOCITY scales the impact speed, and the BOUNCE branch starts from
                // the scaled value.
                velocity *= Singleton<IngameConfig>.Instance.COLLISION_VELOCITY;

                // OnDropArrive is deferred three frames; AddTo ties the subscription to the
                // block's lifetime.
                Observable.TimerFrame(3).Subscribe(_ =>
                {
                    _connectedBlock.OnDropArrive();
                }).AddTo(_connectedBlock);
                AudioController.Play("pm_sfx_in_block_drop");

            }
            else
            {
                // The return value is ignored; both checks act only by changing position or
                // velocity, and movement resumes next frame.
                CheckOtherBlockCollision();
            }
        }
        else if(currentDropState == BLOCK_DROP_STATE.BOUNCE)
        {
            Vector2 pos = _connectedBlock.transform.localPosition;
            // Bounce motion ignores defaultSpeed, unlike the DROP branch.
            pos.y += velocity * -1 * Time.fixedDeltaTime;
            _connectedBlock.transform.localPosition = pos;
            if (_connectedBlock.transform.localPosition.y <= _destPos.y)
            {
                _bounceCount++;
                // The bounce settles when speed squared falls to BOUNCE_END_VALUE or after five
                // landings, whichever comes first, so it cannot continue indefinitely.
                if (velocity * velocity <= Singleton<IngameConfig>.Instance.BOUNCE_END_VALUE
                    || _bounceCount >= 5)
                {
                    velocity = 0;
                    currentDropState = BLOCK_DROP_STATE.IDLE;
                    _bounceCount = 0;
                    // Reparenting to the slot and zeroing the local position puts the block's rest
                    // position exactly at the slot, independent of the parent-space _destPos used
                    // while moving.
                    _connectedBlock.transform.SetParent(_connectedBlock.getConnectedSlot().transform);
                    _connectedBlock.transform.localPosition = Vector2.zero;
                }
                else
                {
                    // Each landing reverses direction and halves speed, so 8 becomes -4; the block
                    // rises and Drop_ACC pulls it back.
                    velocity *= -0.5f;
                    _connectedBlock.transform.localPosition = _destPos;
                }
            }
            // Acceleration applies on every bounce frame, including the one that just reversed
            // velocity.
            velocity += Singleton<IngameConfig>.Instance.Drop_ACC;
            
        }
    }

    private void CheckPipePos()
    {
    }

    private void RemoveBlockForDropTest()
    {
        if(UnityEngine.Random.Range(0,5) == 1)
        {
            if(currentDropState != BLOCK_DROP_STATE.IDLE)
                _connectedBlock.OnMatching(true);
        }
    }

    #region Check Collision On Drop

    /// <summary>
    /// Only a LOCK state blocks; a missing slot counts as open.
    /// </summary>
    bool IsNextTileOpenOnDrop ()
    {
        TileSlot slot = GetNextStepTileOnDrop( _currentCoordiOnDrop );
        if (slot != null)
        {
            if (slot.currentState == TILE_SLOT_STATE.LOCK)
            {
                velocity = 0;
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Steps one row down, plus one column in the drop direction for diagonals; for example, (3,5)
    /// moving RIGHT checks (4,4).
    /// </summary>
    TileSlot GetNextStepTileOnDrop(Coordi coordi) 
    {
        int col = coordi.col;
        int row = coordi.row;  

        if( _drop_direction == BLOCK_DROP_DIRECTION.UNDER)
        {
            row -= 1;
        }
        else if(_drop_direction == BLOCK_DROP_DIRECTION.RIGHT)
        {
            col += 1;
            row -= 1;
        }
        else
        {
            col -= 1;
            row -= 1;
        }
        return _mapDataManager.getTileSlot(col, row);
    }
    /// <summary>
    /// Floors the local position by tile spacing, so a negative coordinate such as -0.1 maps to
    /// index -1 rather than 0.
    /// </summary>
    void GetCurrentCoordiOnDrop()
    {
        Vector3 pos = _connectedBlock.transform.localPosition;
        int nCol = Mathf.FloorToInt(pos.x / GameDefine.TILE_COL_INTERVAL);
        int nRow = Mathf.FloorToInt(pos.y / GameDefine.TILE_ROW_INTERVAL);

        _currentCoordiOnDrop.col = nCol;
        _currentCoordiOnDrop.row = nRow;
    }

    #endregion

    bool CheckCollisionBlockWithDiaTile()
    {
        TileSlot tileSlot = _destTileSlot;
        int nCol = tileSlot.col;
        int nRow = tileSlot.row - 1;

        for (int i = nCol - 1; i <= nCol + 1; i++)
        {
            int j = nRow;
            for (; nRow >= 0; nRow--)
            {
                TileSlot checkTileSlot = _mapDataManager.getTileSlot(i, j);
                if (checkTileSlot == null)
                {
                    return false;
                }
                if (!checkTileSlot.IsEmpty())
                {
                    Block block = checkTileSlot.getBlock();
                    if(block == _connectedBlock) 
                    {
                        return false;
                    }
                    Vector3 blockPos = block.transform.position;
                    Vector3 dropBlockPos = _connectedBlock.transform.position;
                    if(MathUtil.GetDistance(blockPos,dropBlockPos) < GameDefine.BLOCK_DROP_DISTANCE)
                    {
                        float height = GetHeight(dropBlockPos.x, blockPos.x);
                        Vector2 pos = new Vector2(dropBlockPos.x, block.transform.position.y + height);
                        _connectedBlock.transform.position = pos;
                        velocity = 0;

                        return true;
                    }
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Short-circuits: diagonal neighbours are examined only when the block below did not collide.
    /// </summary>
    bool CheckOtherBlockCollision()
    {
        return CheckUnderBlockCollision() || CheckNextToBlocCollision();
    }

    /// <summary>
    /// A bouncing block below is ignored. On contact, KeepDistance places this block
    /// BLOCK_DROP_DISTANCE above the target along a circle, and velocity is left unchanged.
    /// </summary>
    bool CheckUnderBlockCollision()
    {
        int col = _connectedBlock.col;
        int row = _connectedBlock.row - 1;


        if (MapDataManager.IsInBoard(col, row))
        {
            TileSlot mySlot = _connectedBlock.getConnectedSlot();
            TileSlot underSlot = Singleton<MapDataManager>.Instance.getTileSlot(col, row);
            
            Block targetBlock = underSlot.getBlock();
            if (underSlot != null && !underSlot.IsEmpty() && !IsBounceState(underSlot.getBlock()) )
            {
                if (CheckCollisionBlock(targetBlock))
                {
                    KeepDistance(targetBlock);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the block below, a diagonal neighbour in range zeroes velocity without repositioning.
    /// The right side is tested before the left.
    /// </summary>
    bool CheckNextToBlocCollision()
    {
        TileSlot rightDiaSlot = GetRightDiaSlot();
        if (rightDiaSlot != null && !rightDiaSlot.IsEmpty())
        {
            Block rightTargetBlock = rightDiaSlot.getBlock();
            if (!IsBounceState(rightTargetBlock))
            {
                if (CheckCollisionBlock(rightTargetBlock))
                {
                    velocity = 0;
                    return true;
                }
            }
        }

        TileSlot leftDiaSlot = GetLeftDiaSlot();
        if (leftDiaSlot != null && !leftDiaSlot.IsEmpty())
        {
            Block leftTargetBlock = leftDiaSlot.getBlock();
            if (!IsBounceState(leftTargetBlock))
            {
                if (CheckCollisionBlock(leftTargetBlock))
                {
                    velocity = 0;
                    return true;
                }
            }
        }
        return false;
    }

    TileSlot GetRightDiaSlot()
    {
        int col = _connectedBlock.col + 1;
        int row = _connectedBlock.row - 1;

        return Singleton<MapDataManager>.Instance.getTileSlot(col, row);
    }

    TileSlot GetLeftDiaSlot()
    {
        int col = _connectedBlock.col - 1;
        int row = _connectedBlock.row - 1;

        return Singleton<MapDataManager>.Instance.getTileSlot(col, row);
    }
    
    /// <summary>
    /// Keeps x and sets y so the centre distance equals BLOCK_DROP_DISTANCE. For example, a
    /// distance of 1 and a horizontal gap of 0.6 put this block 0.8 above the target.
    /// </summary>
    void KeepDistance (Block targetBlock)
    {
        float xAxis = _connectedBlock.transform.position.x;

        float height = GetHeight(xAxis, targetBlock.transform.position.x);
        Vector2 pos = new Vector2(xAxis, targetBlock.transform.position.y + height);
        _connectedBlock.transform.position = pos;
    }

    bool IsBounceState(Block block)
    {
        return block.currentDropState == BLOCK_DROP_STATE.BOUNCE;
    }
    /// <summary>
    /// Uses world-space distance; only a distance strictly less than BLOCK_DROP_DISTANCE counts as
    /// touching.
    /// </summary>
    bool CheckCollisionBlock(Block block)
    {
        Vector3 targetPos = block.transform.position;
        Vector3 dropBlockPos = _connectedBlock.transform.position;
        if(MathUtil.GetDistance(targetPos,dropBlockPos) < GameDefine.BLOCK_DROP_DISTANCE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the vertical leg of a right triangle whose hypotenuse is BLOCK_DROP_DISTANCE and
    /// whose base is the horizontal gap. The branch on absolute values only changes the sign of
    /// gapX, which squaring removes. Because of the Abs inside the root, a gap wider than the
    /// distance yields sqrt(gap² - d²).
    /// </summary>
    float GetHeight(float xAxis, float targetX)
    {
        float gapX = 0;
        float xAbs = Mathf.Abs(xAxis);
        float targetXAbs = Mathf.Abs(targetX);
        if (xAbs > targetXAbs)
        {
            gapX = xAxis - targetX;
        }
        else
        {
            gapX = targetX - xAxis;
        }
        float height = Mathf.Sqrt(Mathf.Abs(GameDefine.BLOCK_DROP_DISTANCE * GameDefine.BLOCK_DROP_DISTANCE - gapX * gapX));
       
        // The root's argument is made non-negative above, so NaN arises only from NaN inputs;
        // Debug.Break then pauses the editor.
        if(float.IsNaN(height)) 
        {
            Debug.Break();
        }
        return height;
    }

    /// <summary>
    /// New searches start only from rest: the block must have a slot, be a droppable kind and be
    /// IDLE, so blocks in DROP or BOUNCE are never re-targeted from here.
    /// </summary>
    private bool DropEnable() {
        return _connectedBlock.getConnectedSlot() != null && (_connectedBlock.IsDropEnableBlock && this.currentDropState == BLOCK_DROP_STATE.IDLE) ;
    }

 


    #region 기본 수직선 위로 체크한다. 
    // 떨어질 블록으로부터 하단의 칸이 비어있는지 체크하여 True값 리턴
    //  만약 비어있는 칸이라면
    //	1. 떨어트릴 칸으로 타일 이동
    //	2. 현재 타일 값을 비어있음으로
    private bool CheckBasicDirectionDrop()
    {
        // A block that has reached water in bring-down mode no longer falls straight down.
        if(_foundWater){
            return false;
        }
        
        MapDataManager manager = Singleton<MapDataManager>.Instance;
        TileSlot dropPossibleTileSlot = null; 

        int col = _connectedBlock.col;
        int row = _connectedBlock.row;

        TileSlot connectedSlot = _connectedBlock.getConnectedSlot();
        
        var isBringDownMode = Singleton<IngameDataStorage>.Instance.IsBringDownMode;   //낙하

        // Scans downward from the row below and remembers the deepest open tile. Sleeping tiles
        // are skipped, so the block can pass them to a slot beneath, and any other unusable tile
        // ends the scan. A LOCK tile returns true without starting a drop, so CheckDrop skips the
        // side checks this frame.
        for(int nextRow = row - 1; nextRow > -1; nextRow--)
        {
            TileSlot checkTileSlot = manager.getTileSlot(col, nextRow);
            if(checkTileSlot.IsSleep) continue;
            if(checkTileSlot.currentState == TILE_SLOT_STATE.LOCK) {
                return true;
            }

            if (IsDropEnableTile(checkTileSlot))
            {
                if (isBringDownMode)
                {
                    // Only a flamingo block over a water tile in bring-down mode stops the scan
                    // there, resting on the first water tile even if open tiles lie below.
                    if (checkTileSlot.GetConnectedTile() is TileWater && _connectedBlock is BlockFlamingo)
                    {
                        _foundWater = true;
                    }
                }
                dropPossibleTileSlot = checkTileSlot;
                if (_foundWater) {
                    break;
                }
            } else {
                break;
            }
        }

        if (dropPossibleTileSlot != null)
        {

            if(_lastDropBlock != null) {
                float lastVelocity = _lastDropBlock.velocity;
            }
            // Passing the current velocity lets a drop chained from MoveDrop keep its speed; from
            // rest the value is 0 and SetDrop leaves velocity alone.
            SetDrop(dropPossibleTileSlot, BLOCK_DROP_DIRECTION.UNDER, velocity);
           return true;
        }
        return false;
    }
       /// <summary>
       /// Walks the column from the slot's own row down to CURRENT_MIN_ROW and moves the block into
       /// every open tile it passes, including ones beyond occupied tiles. The block ends in the
       /// lowest of them, placed by world position with no animation.
       /// </summary>
       public void SkipPipe (TileSlot slot)
    {
        int maxRow = slot.row;

        for(int checkRow = maxRow; checkRow >= GameDefine.CURRENT_MIN_ROW; checkRow --)
        {
            TileSlot nextTile = _mapDataManager.getTileSlot(slot.col, checkRow);
            if(nextTile.IsSleep) continue;
            if(IsDropEnableTile(nextTile))
            {
                _connectedBlock.getConnectedSlot().disconnectBlock();
                nextTile.connectBlock(_connectedBlock);
                _connectedBlock.transform.position = nextTile.transform.position;
            }
        }
    }
    bool IsDropEnableTile (TileSlot tile)
    {
        // A tile accepts a drop only if it exists, is empty, is NORMAL and has no block spawner.
        return tile != null && tile.IsEmpty() && tile.currentState == TILE_SLOT_STATE.NORMAL && tile.blockSpawner == null;
    }
    /// <summary>
    /// The block leaves its old slot and joins destTile immediately, so the board sees it at the
    /// destination while it is still animating. _destPos is the slot's local position, and the
    /// block is reparented to the same parent so the two match. Velocity is overwritten only when
    /// the argument is positive; 0 keeps the current speed.
    /// </summary>
    public virtual void SetDrop (TileSlot destTile, BLOCK_DROP_DIRECTION direction, float velocity = 0)
    {
        // Blocks in PAUSE and blocks returned to the pool refuse new drops.
        if(currentDropState == BLOCK_DROP_STATE.PAUSE) return;
        if(_connectedBlock.IsReturnedPool) return;
        currentDropState = BLOCK_DROP_STATE.DROP;

        _connectedBlock.getConnectedSlot().disconnectBlock();

        _drop_direction = direction;
        _destTileSlot = destTile;

         _destTileSlot.connectBlock(_connectedBlock);

        _destPos = destTile.transform.localPosition;
        _connectedBlock.transform.SetParent(destTile.transform.parent);

        _lastDropBlock = _connectedBlock;
        if (velocity > 0)
        {
            this.velocity  = velocity;
        }
    }

    /// <summary>
    ///  이전 퍼 슬롯에서 위쪽 행 체크해 드랍 가능한 경우 해당 블럭 드랍 하도록 이벤트 발생시킨다.
    /// </summary>
    private void NotifyToBlockSpawner(TileSlot lastSlot)
    {
        if (!GameObjectUtil.ISNull(lastSlot.blockSpawner))
        {
            lastSlot.blockSpawner.CheckSpawnAndDrop();
        }
    }
    #endregion

    // 왼쪽에 대각선으로 anybeat이면 true 리턴
    private bool LeftSideDropCheck()
    {
        // There are two ways to slide down-left. If the left neighbour holds an undroppable block
        // or is BLOCKING, the block takes the down-left tile whenever it is open. Otherwise the
        // slide also needs CheckOnMyLine for this column and CheckOnNextToLine for the left one.
        int x = _connectedBlock.col;
        int y = _connectedBlock.row;
        // 블럭의 왼쪽에 놓인 타일
        TileSlot leftTile = _mapDataManager.getTileSlot(x - 1 , y);
        Block block = _mapDataManager.GetBlockFromTile(leftTile);
        
        TileSlot myTile = _connectedBlock.getConnectedSlot();

        //드랍블럭 타일
        TileSlot dropTile = _mapDataManager.getTileSlot(x - 1, y - 1);

        if ((block != null && block.IsDropEnableBlock == false) 
        || (leftTile != null && leftTile.currentState == TILE_SLOT_STATE.BLOCKING))
        {

               if (IsDropEnableTile(dropTile))
                {
                    SetDrop(dropTile, BLOCK_DROP_DIRECTION.LEFT, velocity);
                    dropTile.connectBlock(this._connectedBlock);
                    return true;
                }
        }


        if (IsDropEnableTile(dropTile) && CheckOnMyLine(myTile) && CheckOnNextToLine(leftTile))
        {
            SetDrop(dropTile, BLOCK_DROP_DIRECTION.LEFT);
            dropTile.connectBlock(this._connectedBlock);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 현재 위치 기준 위로 체크해서
    /// 이동이 막혔을 때만 리턴해준다
    /// </summary>
    private TileSlot FindCantDropBlockToUp(int pCol, int pRow)
    {
        // Scans upward from the row above. Returns the first BLOCKING slot or slot holding an
        // undroppable block; returns null if a droppable block, the board edge, or an empty slot
        // with a spawner comes first.
        int col = pCol;
        int row = pRow + 1;
        TileSlot blockedSlot = null;
        while (MapDataManager.IsInBoard(col, row))
        {
            TileSlot slot = _mapDataManager.getTileSlot(col, row);
            if (slot.currentState == TILE_SLOT_STATE.BLOCKING)
            {
                blockedSlot = slot;
                break;
            }
            if (!slot.IsEmpty())
            {
                if (slot.getBlock().IsDropEnableBlock)
                {
                    break;
                }
                else
                {
                    // 드랍 불가능한 블럭이라면 우선 이걸로 설정해 놓는다.
                    blockedSlot = slot;
                    break;
                }
            }
            else
            {
                if (!GameObjectUtil.ISNull(slot.blockSpawner))
                {
                    //블럭 발생기가 있다면 이동 할 수 있으므로 null리턴
                    return null;
                }
            }
            row++;
        }
        
        return blockedSlot;
    }
    
    // 오른쪽에 대각선으로 anybeat이면 true 리턴
    private bool RightSideDropCheck()
    {
        int x = _connectedBlock.col;
        int y = _connectedBlock.row;

        // 블럭의 오른쪽에 놓인 타일
        TileSlot rightTile = _mapDataManager.getTileSlot(x + 1 , y);
        Block block = _mapDataManager.GetBlockFromTile(rightTile);
        
        // 내가 놓인 타일
        TileSlot myTile = _connectedBlock.getConnectedSlot();

        //드랍블럭 타일
        TileSlot dropTile = _mapDataManager.getTileSlot(x + 1, y - 1);
        
        // Mirrors LeftSideDropCheck with x + 1. SetDrop gets no velocity here, so the block's
        // current speed is kept.
        if ((block != null && block.IsDropEnableBlock == false) 
        || (rightTile != null && rightTile.currentState == TILE_SLOT_STATE.BLOCKING))
        {
                if (IsDropEnableTile(dropTile))
                {
                    SetDrop(dropTile, BLOCK_DROP_DIRECTION.RIGHT);
                 dropTile.connectBlock(this._connectedBlock);
                    return true;
                }
        }

        if(IsDropEnableTile(dropTile)&& CheckOnMyLine(myTile) && CheckOnNextToLine(rightTile))
        {
            SetDrop(dropTile, BLOCK_DROP_DIRECTION.RIGHT);
            dropTile.connectBlock(this._connectedBlock);
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Returns true when the column above tile is capped: a BLOCKING tile, an undroppable block, or
    /// a droppable block in the row directly above that is more than 5 world units from this block.
    /// Rows at or below tile are visited but ignored, and a column open to the top returns false.
    /// </summary>
    bool CheckOnMyLine(TileSlot tile)
    {

        for(int row =0; row <= GameDefine.CURRENT_MAX_ROW; row ++)
        {
            TileSlot currTile = _mapDataManager.getTileSlot(tile.col, row);
            if(row > tile.row)
            {
                if(currTile.currentState == TILE_SLOT_STATE.BLOCKING)
                {
                    return true;
                }
                Block block = currTile.getBlock();
                if(GameObjectUtil.ISNotNull(block))
                {
                   if(!block.IsDropEnableBlock)
                   {
                       return true;
                   }
                   else
                   {
                       if(currTile.row == tile.row + 1)
                       {
                           if(MathUtil.GetDistance(block.transform.position, _connectedBlock.transform.position)> 5)
                           {
                            return true;
                           }
                       }
                   } 
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Rows below slot can only veto: an occupied one whose block's y + 1 reaches this block's y
    /// returns false. From slot's row upward, empty tiles are skipped and the first non-empty or
    /// BLOCKING tile decides: BLOCKING or an undroppable block gives true, and a droppable block
    /// gives false. A column empty from slot upward returns true.
    /// </summary>
    bool CheckOnNextToLine(TileSlot slot)
    {
        int myColumn = slot.col;
        int maxRow = slot.row;

        for(int checkRow = 0; checkRow <= GameDefine.CURRENT_MAX_ROW; checkRow ++)
        {
            TileSlot nextTile = _mapDataManager.getTileSlot(myColumn, checkRow);
            if(checkRow < maxRow) 
            {
                if(nextTile.IsEmpty())
                {
                    continue;
                }
                else
        {
                        if (nextTile.getBlock().transform.position.y + 1 >= _connectedBlock.transform.position.y)
                        {
                            return false;
                        }
                }
                continue;
            }

            if(nextTile.currentState == TILE_SLOT_STATE.BLOCKING) 
            {
                return true;
            }
            else 
            {
                if(nextTile.IsEmpty())
                {
                    continue;
                }
                if(!nextTile.getBlock().IsDropEnableBlock)
                {
                    return true;
                }
                else 
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Clears the water latch so a recycled block can fall straight down again, and returns to
    /// IDLE.
    /// </summary>
    public void OnReturnToPool()
    {
        _foundWater = false;
        currentDropState = BLOCK_DROP_STATE.IDLE;
    }
}
