/*
 * Turns a merge result into a special block. execute reads SpecialBlockMakeData from the first
 * parameter, creates and prepares the block for the match type, and plays the merge effect. It
 * then moves the flow on to the drop step at once, without waiting for the effect. Each matching
 * slot's effect reports to a shared counter. When the last one reports, the block is either put
 * into the key slot for a combo or handed to DropController to be placed.
 */
using DG.Tweening;
using UnityEngine;

public class SpecialBlockSpawner : MonoBehaviour, IController, IFlowController
{
    #region 멤버변수 
    private LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.SPECIAL_BLOCK_MAKE;
    public LOGIC_SEQUENCE logicSequence => _logicSequence;

    private BlockFactory _blockFactory;

    private MapDataManager _mapDataManager;
    private SpecialBlockMakeData _data = null;

    private string _currentMatchingCode;
    
    #endregion

    public void Init()
    {
        _blockFactory = BlockFactory.Instance;
        _mapDataManager =MapDataManager.Instance;
    }

    public void execute(ObserverData data)
    {
        // Stored in a field because Check and CreateRocket read it in addition to the passed data.
        _data = (SpecialBlockMakeData) data.getParams(0);
        
        
        // DEFAULT and FAIL make no special block, but the drop step still runs.
        if (_data.match_type != MATCHING_TYPE.DEFAULT && _data.match_type != MATCHING_TYPE.FAIL)
        {
            var spBlock = Check(_data);
            PlayMergeTween(spBlock);
        }

        GoToDropCompleteCheckLogic();
    }
    
    
    private void GoToDropCompleteCheckLogic()
    {
        GameManager.Instance.executeLogic(LOGIC_SEQUENCE.DROP, default(ObserverData), false);
    }

    private void PlayMergeTween(SpecialBlock spBlock)
    {
        AudioController.Play("pm_sfx_in_block_common_creation");

        var matchingSlots = _data.matchingSlots;
        var keySlot = _data.keySlot;
        var matchingCode = _data.matchingCode;
        var specialBlockMakeData = _data;

        // Captured by the tween callbacks below, so every completion increments the same variable.
        int currentTweenCount = 0;
        int totalCount = matchingSlots.Count;

        var effectFactory = EffectFactory.Instance;
        var keyPosition = (Vector2) keySlot.transform.position;

        for (var i = 0; i < matchingSlots.Count; i++)
        {
            var matchingSlot = matchingSlots[i];
            matchingSlot.LockByTime(0.25f);

            var blockOfMatchingSlot = matchingSlots[i].getBlock();
            //매칭 해제                
            matchingSlot.OnMatching(false);

            // 특수 블럭이거나, 커버를 가진 블럭일 경우 이동 연출 없이 바로 완료 처리.
            if ((blockOfMatchingSlot is SpecialBlock) || GameObjectUtil.ISNotNull(blockOfMatchingSlot.GetBlockCover()))
            {
                // Example with four slots, one of them holding a special block: that slot reports
                // count 1 here, the three copies report 2, 3 and 4 as their tweens finish, and the
                // fourth report places the block.
                OnCompleteMergeTweenEffect(++currentTweenCount, totalCount, specialBlockMakeData, spBlock);
                continue;
            }

            // A pooled copy with the block's code is what moves, starting at the matching slot,
            // and it is returned to the pool when it arrives.
            Block moveBlock = BlockFactory.Instance.GetBlock(blockOfMatchingSlot.code);
            moveBlock.transform.SetParentWithZeroPos(matchingSlot.transform);
            moveBlock.transform.DOMove(keyPosition, 0.1f).SetDelay(0.1f).SetEase(Ease.InSine).OnComplete(() =>
            {
                OnCompleteMergeTweenEffect(++currentTweenCount, totalCount, specialBlockMakeData, spBlock);
                BlockFactory.Instance.ReturnBlock(moveBlock);
            });
        }

    }

    private void OnCompleteMergeTweenEffect(int curCount, int totalCount, SpecialBlockMakeData data,
        SpecialBlock specialBlock)
    {
        // Earlier reports do nothing; only the one whose count equals the total places the block.
        if (curCount == totalCount)
        {
            if (data.isCombo)
            {
                Block curBlock = data.keySlot.getBlock();
                // A TNT already in the key slot is set off before the new special block is added
                // there.
                if (curBlock is BlockTNT)
                {
                    (curBlock as BlockTNT).ForceBoomWhenSuper();
                }
                data.keySlot.AddBlock(specialBlock);
                // The block was hidden when it was created, so a combo makes it visible here.
                specialBlock.gameObject.SetActive(true);
            }
            else
            {
                DropController.Instance.AddPlaceReadySpecialBlock(specialBlock);
            }
        }
    }

    private SpecialBlock Check(SpecialBlockMakeData data)
    {
        SpecialBlock block = null;

        switch (data.match_type)
        {
            // Match type to block: 1x4 gives a row rocket, 4x1 a column rocket, 3x3 a TNT, 5x1 or
            // 1x5 a UFO, and 2x2 a boomerang.
            case MATCHING_TYPE.M_1_BY_4:
                block = CreateRocket(BLOCK_ROCKET_DIRECTION.ROW);
                break;
            case MATCHING_TYPE.M_4_BY_1:
                block = CreateRocket(BLOCK_ROCKET_DIRECTION.COL);
                break;
            case MATCHING_TYPE.M_3_BY_3:
                block = CreateTNT();
                break;
            case MATCHING_TYPE.M_5_BY_1:
                block = CreateUFO();
                break;
            case MATCHING_TYPE.M_1_BY_5:
                block = CreateUFO();
                break;
            case MATCHING_TYPE.M_2_BY_2:
                block = CreateBoomerang();
                break;
        }


        //블럭의 matching_code 설정
        block.SetMatchingCode(data.matchingCode);

        //블럭 BlockFactory 에서 가져오면 활성화되어있다.
        //따라서, 비활성화해서 폭발 직전까지 보이지 않도록

        block.gameObject.SetActive(false);
        // A non-combo block takes the key slot's position and runs its creation step now, while it
        // is still hidden.
        if (!_data.isCombo)
        {
            //col, row 저장
            block.col = data.keySlot.col;
            block.row = data.keySlot.row;

            block.OnCreateAttack();

        }
        return block;
    }

    private SpecialBlock CreateBoomerang()
    {
        return _blockFactory.GetBlock(GameDefine.BOOMERANG).GetComponent<BlockBoomerang>();
    }

    private SpecialBlock CreateUFO()
    {
        return _blockFactory.GetBlock(GameDefine.UFO).GetComponent<BlockUFO>();
    }

    private SpecialBlock CreateTNT()
    {
        return _blockFactory.GetBlock(GameDefine.TNT).GetComponent<BlockTNT>();
    }

    private SpecialBlock CreateRocket(BLOCK_ROCKET_DIRECTION dir)
    {
        BlockRocket newRocket = _blockFactory.GetBlock(GameDefine.ROCKET) as BlockRocket;
        // Reads the code from _data, so execute must have stored it before this call.
        newRocket.SetMatchingCode(_data.matchingCode);
        newRocket.SetDirection(dir);
        newRocket.SetIcon();

        return newRocket;
    }

    private void SetScore(SpecialBlock block)
    {
    }

    public void LevelStart()
    {
    }

    public void LevelFinish()
    {
    }
}
