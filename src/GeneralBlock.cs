/*
 * Ordinary matchable block. Matching, special-block hits and item hits go to the cover first, and
 * a cover that absorbs them leaves the block untouched. Otherwise the block is marked ON_DAMAGE,
 * and its break path counts the goal, hides the block, plays a pooled break effect, locks the slot
 * briefly and destroys the block from its slot. Special-block hits also pass wind-press damage to
 * neighbouring blocks. The preview icon swaps in an effect-tinted sprite while a special-block
 * merge is being previewed.
 */
using UnityEngine;

public class GeneralBlock  : Block
{
    /// <summary>
    /// Remembers the last sprite name applied so repeated previews skip the atlas lookup. It is
    /// cleared on pool return so a reused block always reloads its sprite.
    /// </summary>
    string _lastPreviewIconName = string.Empty;
    
    /// <summary>
    /// The target code chooses a sprite prefix; for example, ROCKET with code b1 selects
    /// "Rocket_b1". Any other target uses the plain code, which restores the normal sprite.
    /// </summary>
    public override void ChangePreviewIcon(string targetCode)
    {
       var curCode = code;
       
       //이펙트 있는 아이콘;; -_- 
       //이펙트가 프리뷰 아이콘이 되는 경우는 이거 밖에없기에 하드코딩...
       if (targetCode == GameDefine.ROCKET)
       {
           curCode = "Rocket_" + code;
       }
       else if(targetCode == GameDefine.TNT)
       {
           curCode = "TNT_" + code;
       }
       else if (GameDefine.UFO_CODES.Contains(targetCode))
       {
           curCode = "UFO_" + code;
       }

       // Fetched lazily because a preview can be requested when _icon has not been set.
       if (_icon == null)
       {
           _icon =  GetComponent<SpriteRenderer>();
       }
       
       if (!_lastPreviewIconName.Equals(curCode))
       {
           _icon.sprite = specData.blockAtlas.GetSprite(curCode);
           _lastPreviewIconName = curCode;
       }
    }
    

    public override void OnDamageBy(Block block)
    {
        // Ignores blocks not in a slot or already past IDLE, so a block under damage is not broken
        // twice. A boomerang hit clears the targeted flag so its drop resumes.
        if (_connectedSlot == null || currentState != BLOCK_STATE.IDLE) return;
        if (block is BlockBoomerang)
        {
            WasBooTargeted = false;
        }

        // A cover absorbs the hit. Otherwise the block is marked ON_DAMAGE, special attackers
        // spread wind press, and the block breaks.
        if(CheckBlockCoverOnDamage(block)){}
        else{
            base.OnDamageBy(block);
            if(block is SpecialBlock)
                OnAttackWindPress(block as SpecialBlock); 
            PlayBreakEffect();
        }

    }

    protected virtual void OnAttackWindPress(SpecialBlock block)
    {
        if (block is BlockRocket)
        {
            OnAttackWindPressByRocket(block);
        }
        else
        {
            OnAttackWindPressByOtherSpecialBlock(block);
        }
    }
    
    /// <summary>
    /// A ROW rocket presses the tiles above and below in the same column. Any other direction
    /// presses the tiles to the left and right in the same row, so the pressed tiles are beside the
    /// rocket's line.
    /// </summary>
    void OnAttackWindPressByRocket(SpecialBlock block)
    {
        var rocket = block as BlockRocket;
      
        var mapManager = Singleton<MapDataManager>.Instance;
        if (rocket.GetDirection() == BLOCK_ROCKET_DIRECTION.ROW)
        {
            var sub = mapManager.getTileSlot(col, row - 1);
            OnAttackTileOnWindPress(sub, block);
            var up = mapManager.getTileSlot(col, row + 1);
            OnAttackTileOnWindPress(up, block); 
        }
        else
        {
            var left = mapManager.getTileSlot(col - 1, row);
            OnAttackTileOnWindPress(left, block);
            var right = mapManager.getTileSlot(col + 1, row);
            OnAttackTileOnWindPress(right, block);    
        }
    }
    
    void OnAttackWindPressByOtherSpecialBlock(SpecialBlock block)
    {
        var mapDataManager = Singleton<MapDataManager>.Instance;
        // Presses every neighbour returned by getTileSlot4Dir, skipping null or empty tiles.
        var tiles = mapDataManager.getTileSlot4Dir(_connectedSlot);
        for (int i = 0; i < tiles.Count; i++)
        {
            var tile = tiles[i];
            if (GameObjectUtil.ISNotNull(tile) && tile.IsEmpty() == false)
            {
                tile.getBlock().OnDamageByWindPress(block);
            }
        }
    }

    void OnAttackTileOnWindPress(TileSlot tile, SpecialBlock spBlock)
    {
        if(GameObjectUtil.ISNotNull(tile) &&tile.IsEmpty() == false)
        {
            tile.getBlock().OnDamageByWindPress(spBlock);   
        }
    }
    
    
    public override void OnDamageByItem(HardItemController controller)
    {
        // An item hit breaks the block unless a cover absorbs it. The base item hook does nothing,
        // so only the break effect acts.
        if (CheckBlockCoverOnDamage(null)){}
        else
        {
            base.OnDamageByItem(controller);
            PlayBreakEffect();
        }
    }

    public override void OnMatching(bool useEfffect = true)
    {
        // A cover that consumes the match stops it. Otherwise the block is marked ON_DAMAGE and
        // scores, then breaks either with the effect and sound or silently.
        if(CheckBlockCoverOnMatching()){}
        else
        {
           ChangeState(BLOCK_STATE.ON_DAMAGE);
            ObtainDefaultScore();
            if (useEfffect)
            {
                PlayBreakEffect();
            }
            else
            {
                JuseBreakNoEffect();
            }
        }
    }

    /// <summary>
    /// Unlike OnMatching, there is no cover check here; the block always scores and breaks.
    /// </summary>
    public override void OnCompleteSpecialBlocksEffect()
    {
        ChangeState(BLOCK_STATE.ON_DAMAGE);
        ObtainDefaultScore();
       
        PlayBreakEffect();
    }

    void ObtainDefaultScore()
    {
        Singleton<ScoreManager>.Instance.AddScore(GameDefine.MATCHING_SCORE);
    }

    /// <summary>
    /// Silent break: still counts the goal, but plays no sound or effect before leaving the slot.
    /// </summary>
    void JuseBreakNoEffect()
    {
        CheckGoalBlock();
        _connectedSlot.DestroyBlock();
    }

    protected override void PlayBreakEffect()
    {
        // The goal check runs first, while the block is still connected, because MoveToGoalIcon
        // spawns its copy on the slot.
        CheckGoalBlock();
        
        AudioController.Play("pm_sfx_in_block_match");
        
        gameObject.SetActive(false);       
        
        // The break effect is chosen from the spec's table by Matching_Code and placed at the
        // block's position. It returns itself to the EffectFactory when it finishes.
        string effectName = specData.dicBreaakEffect[Matching_Code].name;
        var effect = Singleton<EffectFactory>.Instance.GetEffectByName(effectName);
        effect.transform.SetParent(transform.parent);
        effect.transform.localPosition = transform.localPosition;
        var effector = effect.GetComponent<Effector>();
        effector.AddOnCompleteListener(() =>
        {
            effector.RemoveListener();
            Singleton<EffectFactory>.Instance.ReturnEffect(effect.gameObject);
        });
        // The slot is locked for 0.05 s before the block is destroyed from it, and the effect
        // starts only after that.
        _connectedSlot.LockByTime(0.05f);
        _connectedSlot.DestroyBlock();
        
        effector.Play();
    }

    void CheckGoalBlock()
    {
        // Only goal codes count and fly to the icon; other codes break with no goal update.
        if (Singleton<IngameDataStorage>.Instance.IsGoalBlock(code))
        {
            CollectGoal();
            MoveToGoalIcon();
        }
    }

     public override void OnDestroyBySpecialBlock()
     {
         // Goes straight back to the pool with no score, effect or goal count.
         Singleton<BlockFactory>.Instance.ReturnBlock(this);
     }
     
     public override void OnReturnToPool()
     {
         // The cached preview name is cleared after the base reset so the next SetIcon or preview
         // starts fresh.
         base.OnReturnToPool();
         _lastPreviewIconName = string.Empty;
     }

}
