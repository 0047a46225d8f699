/*
 * Turns a swap of two special blocks into their combined effect. The flow runs at the
 * MIX_BLOCK_MAKE stage of the game logic. execute reads the two swapped blocks, tests their codes
 * in a fixed order to pick a combination, and plays its sound. It then builds the combined block
 * in the selected block's slot and hands control to the DROP stage. Most combinations detach both
 * blocks, lock both slots for 1.5 s, and place a BlockMix through the factory. They then play a
 * merge effect whose timer starts the new block after a set delay, and return the two source
 * blocks to the factory. Start must run before execute, since the factories are fetched there.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

public class MixBlockSpawner : MonoBehaviour, IController, IFlowController
{
    private BlockFactory _blockFactory;
    private MapDataManager _mapDataManager;

    private string _currentMatchingCode;

    /// <summary>
    /// Both factory references are set here rather than in Init, so the component must have started
    /// before its first execute.
    /// </summary>
    void Start()
    {
        _blockFactory = Singleton<BlockFactory>.Instance;
        _mapDataManager = Singleton<MapDataManager>.Instance;
    }

    /// <summary>
    /// Fixed at MIX_BLOCK_MAKE, the stage the game manager uses to route this controller's calls.
    /// </summary>
    public LOGIC_SEQUENCE logicSequence { get { return _logicSequence; } }
    private LOGIC_SEQUENCE _logicSequence = LOGIC_SEQUENCE.MIX_BLOCK_MAKE;

    public void execute(ObserverData data)
    {
        // Parameter 0 is the selected block and parameter 1 is the block it was swapped with. The
        // selected block's slot becomes the merge slot in every combination.
        Block selectedBlock = data.getParams(0) as Block;
        Block subBlock = data.getParams(1) as Block;

        // Combinations are chosen by the plain block codes, not by matching codes.
        string selectedBlockCode = selectedBlock.code;
        string subBlockCode = subBlock.code;

        // Runs before any block is detached, while both blocks still report their slots.
        CheckSplashMode(selectedBlock, subBlock);

        // Order matters only for the ordered tests: Rocket×2, TNT×2, Boomerang×2 and UFO×2 need
        // both codes equal. The mixed pairs accept either order. Any pair that fails every test
        // falls through to the UFO-with-normal-block case.
        if (IsRocketTNT(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_rocket_tnt_shoot");
            CreateRocketTNT(selectedBlock, subBlock);
        }
        else if (IsRocketx2(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_rocket_double_shoot");
            // The last number is the delay in seconds before the mixed block runs, timed to its
            // merge effect.
            CreateMixBlock(selectedBlock, subBlock, GameDefine.RocketX2, "FX_Block_RxR", "Block_RxR_", 0.717f);
        }
        else if (IsTNTx2(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_tnt_double_shoot");
            CreateMixBlock(selectedBlock, subBlock, GameDefine.TNTX2, "FX_Block_TxT", "Block_TxT_", 0.8f);
        }
        else if (IsBoomerangX2(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_boomerang_doble_shoot");
            CreateMixBlock(selectedBlock, subBlock, GameDefine.BOOMERANG_X2, "FX_Block_BxB", "Block_BxB_", 1.05f);
        }
        else if (IsRocketBoomerang(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_boomerang_rocket_shoot");
            CreateBlockRocketBoomerang(selectedBlock, subBlock);
        }
        else if (IsTNTBoomerang(selectedBlockCode, subBlockCode))
        {
            AudioController.Play("pm_sfx_in_tnt_boomerang_shoot");
            CreateMixBlock(selectedBlock, subBlock, GameDefine.TNTBoomerang, "FX_Block_RxR", "Block_RxR_", 0.717f);
        }
        else if (IsUFORocket(selectedBlockCode, subBlockCode))
        {
            // The UFO combinations take the matching code of the non-UFO block when the UFO was
            // the selected one.
            string matchingCode = GetMatchingCode(selectedBlock, subBlock);
            CreateUFOMixBlock(selectedBlock, subBlock, GameDefine.UFO_Rocket, matchingCode);
        }
        else if (IsUFOBoomerang(selectedBlockCode, subBlockCode))
        {
            string matchingCode = GetMatchingCode(selectedBlock, subBlock);
            CreateUFOMixBlock(selectedBlock, subBlock, GameDefine.UFO_Boomerang, matchingCode);
        }
        else if (IsUFOTNT(selectedBlockCode, subBlockCode))
        {
            string matchingCode = GetMatchingCode(selectedBlock, subBlock);
            CreateUFOMixBlock(selectedBlock, subBlock, GameDefine.UFO_TNT, matchingCode);
        }
        else if (IsUfOx2(selectedBlockCode, subBlockCode))
        {
            CreateMixBlock(selectedBlock, subBlock, GameDefine.UFOX2, "FX_Block_WxW", "Block_WxW_", 1.183f);
        }
        else
        {
            // Reached when no pair test passed.
            CreateUFOGeneralBlock(selectedBlock, subBlock);
        }

        // Called right after the combination is set up, without waiting for the delayed Run calls
        // scheduled by the merge effects.
        GoToDropCompleteCheckLogic();
    }

    private void GoToDropCompleteCheckLogic()
    {
        Singleton<GameManager>.Instance.executeLogic(LOGIC_SEQUENCE.DROP, default(ObserverData), false);
    }

    private void CheckSplashMode(Block selBlock, Block subBlock)
    {
        var selSlot = selBlock.getConnectedSlot();
        var subSlot = subBlock.getConnectedSlot();

        // If either slot is a splash tile, both are made splash tiles, so the effect spreads to
        // the partner slot.
        if (selSlot.IsSplashTile || subSlot.IsSplashTile)
        {
            selSlot.AddSplashTile();
            subSlot.AddSplashTile();
        }
    }

    #region 블록 생성 구분

    /// <summary>
    /// 로켓 + TNT를 만든다.
    /// </summary>
    /// <param name="selectedBlock"></param>
    /// <param name="subBlock"></param>
    private void CreateRocketTNT(Block selectedBlock, Block subBlock)
    {
        // Slots are read before disconnectBlock, while each block is still linked to its slot.
        TileSlot selSlot = selectedBlock.getConnectedSlot();
        TileSlot subSlot = subBlock.getConnectedSlot();

        // Both slots are locked for 1.5 s, for as long as the combination plays out.
        selSlot.LockByTime(1.5f);
        subSlot.LockByTime(1.5f);

        selSlot.disconnectBlock();
        subSlot.disconnectBlock();

        selSlot.OnMatching();
        subSlot.OnMatching();

        var newSlot = selSlot;

        // Unlike the other mix paths, this one has no merge effect: the block is placed with
        // connectBlock and Run starts at once.
        BlockMix mixed = _blockFactory.GetBlock(GameDefine.TNT_Rocket) as BlockMix;
        mixed.SetMatchingCode(selectedBlock.Matching_Code);
        mixed.SetMixTargetBlocks(selectedBlock, subBlock);

        newSlot.connectBlock(mixed);
        mixed.Run();

        // The source blocks go back to the factory after being passed to SetMixTargetBlocks.
        Singleton<BlockFactory>.Instance.ReturnBlock(selectedBlock);
        Singleton<BlockFactory>.Instance.ReturnBlock(subBlock);
    }

    /// <summary>
    /// 두 개의 슬롯중 하나를 타겟 블록으로 바꿈. 
    /// </summary>
    /// <param name="selectedBlock"></param>
    /// <param name="subBlock"></param>
    /// <param name="targetCode"></param>
    /// <param name="effctName"></param>
    /// <param name="triggerDefault"></param>
    /// <param name="actionStartDelay"></param>
    private void CreateMixBlock(Block selectedBlock, Block subBlock, string targetCode, string effctName, string triggerDefault, float actionStartDelay)
    {
        // Shared builder for mixes that only differ by block code, effect name, trigger prefix and
        // delay. The merged block always lands in the selected block's slot.
        TileSlot firstSlot = selectedBlock.getConnectedSlot();
        TileSlot secondSlot = subBlock.getConnectedSlot();

        firstSlot.LockByTime(1.5f);
        secondSlot.LockByTime(1.5f);


        // 두 슬롯의 블록을 끊는다.
        firstSlot.disconnectBlock();
        secondSlot.disconnectBlock();

        // 매칭 처리
        firstSlot.OnMatching();
        // Both slots run their matching handling after losing their blocks.
        secondSlot.OnMatching();

        // 합쳐지는 바닥 슬롯
        var mixAtSlot = firstSlot;

        // 새 블록
        BlockMix mixedBlock = _blockFactory.GetBlock(targetCode) as BlockMix;
        // The mixed block is attached through AddBlock, while the Rocket+TNT and Rocket+Boomerang
        // paths use connectBlock.
        mixAtSlot.AddBlock(mixedBlock);

        mixedBlock.SetMatchingCode(selectedBlock.Matching_Code);
        mixedBlock.SetMixTargetBlocks(selectedBlock, subBlock);
        // Both slots are passed in as well as both blocks, so the mixed block can refer to the two
        // original cells.
        mixedBlock.SetMixTargetSlots(firstSlot, secondSlot);

        // Run is deferred to this callback, so the mixed block only acts after actionStartDelay
        // seconds.
        PlayMergeEffect(
            selectedBlock,
            subBlock,
            firstSlot,
            effctName,
            triggerDefault,
            actionStartDelay,
            () =>
            {
                mixedBlock.Run();
            }
        );

        // The source blocks are returned after PlayMergeEffect, which has already copied their
        // icons into the effect.
        _blockFactory.ReturnBlock(selectedBlock);
        _blockFactory.ReturnBlock(subBlock);
    }

    /// <summary>
    /// 로켓 + 부메랑 을 만든다. 로켓과 부메랑의 방향은 유지된다.
    /// </summary>
    /// <param name="block1"></param>
    /// <param name="block2"></param>
    void CreateBlockRocketBoomerang(Block block1, Block block2)
    {
        TileSlot firstSlot = block1.getConnectedSlot();
        TileSlot secondSlot = block2.getConnectedSlot();

        firstSlot.LockByTime(1.5f);
        secondSlot.LockByTime(1.5f);

        firstSlot.disconnectBlock();
        secondSlot.disconnectBlock();

        firstSlot.OnMatching();
        secondSlot.OnMatching();

        TileSlot desSlot = firstSlot;

        BLOCK_ROCKET_DIRECTION direction;

        // execute only calls this when one code is ROCKET and the other is BOOMERANG. If block1 is
        // not the rocket, block2 must be, and the new block keeps that rocket's direction.
        if (block1 is BlockRocket)
        {
            direction = (block1 as BlockRocket).GetDirection();
        }
        else
        {
            direction = (block2 as BlockRocket).GetDirection();
        }

        // Reuses the Rocket×2 effect name, trigger prefix and 0.717 s delay.
        BlockRocketBoomerang mixedBlock = _blockFactory.GetBlock(GameDefine.RocketBoomerang) as BlockRocketBoomerang;
        desSlot.connectBlock(mixedBlock);

        mixedBlock.SetMatchingCode(block1.Matching_Code);
        mixedBlock.SetDirection(direction);

        PlayMergeEffect(
            block1,
            block2,
            firstSlot,
            "FX_Block_RxR",
            "Block_RxR_",
            0.717f,
            () =>
            {
                mixedBlock.Run();
            }
        );

        _blockFactory.ReturnBlock(block1);
        _blockFactory.ReturnBlock(block2);
    }

    /// <summary>
    /// 블록 결합 이펙트를 재생한다.
    /// </summary>
    /// <param name="selBlock"></param>
    /// <param name="subBlock"></param>
    /// <param name="targetSlot"></param>
    /// <param name="effctName"></param>
    /// <param name="triggerHName"></param>
    /// <param name="actionStartDelay"></param>
    /// <param name="onComplete"></param>
    void PlayMergeEffect(Block selBlock, Block subBlock, TileSlot targetSlot, string effctName, string triggerHName, float actionStartDelay, System.Action onComplete)
    {
        // The effect object comes from the pool and goes back to it through the completion
        // listener registered below.
        var mergingEffect = Singleton<EffectFactory>.Instance.GetEffectByName(effctName);
        var effector = mergingEffect.GetComponent<Effector>();

        // The icons are set from the two source blocks before they are returned to the factory by
        // the caller.
        var blockIcons = mergingEffect.GetComponent<MixBlockChangeIcons>();
        blockIcons.SetIcons(selBlock, subBlock);

        // 이펙트 설정
        mergingEffect.transform.SetParent(targetSlot.transform);

        // Returning the effect is tied to the effect finishing, separately from the timer that
        // starts the mixed block.
        effector.AddOnCompleteListener(() =>
        {
            Singleton<EffectFactory>.Instance.ReturnEffect(mergingEffect.gameObject);
        });

        // 지연 시간 후 onComplete 실행
        UniRx.Observable
            .Timer(System.TimeSpan.FromSeconds(actionStartDelay))
            .Where( a => onComplete != null )
            .Subscribe( _ => onComplete() );

        // 이펙트 방향
        var mergeDirection = GetDirectionName(selBlock, subBlock);

        // 방향과 방향성이 부여된 머지 대상 블록 코드를 합성한다.
        string mergeTrigger = triggerHName + GetDirectionName(selBlock, subBlock);

        // 방향에 따른 이펙트 위치
        if (mergeDirection.Equals("U"))
        {
            // The direction letter sets both the trigger and the offset. "Block_RxR_" with "L"
            // gives "Block_RxR_L". The effect is moved one local unit from the slot: "U" gives
            // (0,-1), "D" (0,+1), "L" (+1,0), and "R" gives (-1,0) through the else branch.
            mergingEffect.transform.localPosition = new Vector2(0, -1);
        }
        else if (mergeDirection.Equals("D"))
        {
            mergingEffect.transform.localPosition = new Vector2(0, +1);
        }
        else if (mergeDirection.Equals("L"))
        {
            mergingEffect.transform.localPosition = new Vector2(+1, 0);
        }
        else
        {
            mergingEffect.transform.localPosition = new Vector2(-1, 0);
        }

        // effect 시작
        effector.Play(mergeTrigger);
    }

    private string GetDirectionName(Block selBlock, Block subBlock)
    {
        // Blocks on the same row are left or right of each other. Any other pair is placed above
        // or below, so a diagonal pair counts as vertical. Example: selected at row 5 and sub at
        // row 4 in the same column gives "U".
        if (selBlock.row == subBlock.row)
        {
            if (selBlock.col < subBlock.col)
            {
                return "L"; // Left
            }
            else
            {
                return "R"; // Right
            }
        }
        else
        {
            if (selBlock.row > subBlock.row)
            {
                return "U"; // UP
            }
            else
            {
                return "D"; // Down
            }
        }
    }

    /// <summary>
    /// When the selected block is not a UFO, its own matching code is kept, even if the sub block
    /// is the UFO.
    /// </summary>
    private string GetMatchingCode(Block selectedBlock, Block subBlock)
    {
        if (selectedBlock is BlockUFO)
        {
            return subBlock.Matching_Code;
        }
        else
        {
            return selectedBlock.Matching_Code;
        }
    }

    /// <summary>
    /// 최종 결과로 WildTNT, WildRocket, WildBomerrang 을 만든다.
    /// </summary>
    /// <param name="block1"></param>
    /// <param name="block2"></param>
    /// <param name="targetCode"></param>
    /// <param name="matchingCode"></param>
    private void CreateUFOMixBlock(Block block1, Block block2, string targetCode, string matchingCode)
    {
        // Works out which of the two blocks is the UFO so the other can be handed to the new block
        // as its feed.
        Block ufoBlock, targetBlock;

        if (block1 is BlockUFO)
        {
            ufoBlock = block1;
            targetBlock = block2;
        }
        else
        {
            ufoBlock = block2;
            targetBlock = block1;
        }

        // 선택된 슬롯과 연결된 슬롯
        TileSlot firstSlot = block1.getConnectedSlot();

        // firstSlot is always the selected block's slot, so the new block lands there whichever of
        // the two is the UFO.
        TileSlot ufoSlot = ufoBlock.getConnectedSlot();
        TileSlot targetSlot = targetBlock.getConnectedSlot();

        // 끊는다
        ufoSlot.disconnectBlock();
        targetSlot.disconnectBlock();

        ufoSlot.OnMatching();
        targetSlot.OnMatching();

        // Here the slots are locked after detaching and matching, the reverse of the order in the
        // other mix paths; each lock still lasts 1.5 s.
        ufoSlot.LockByTime(1.5f);
        targetSlot.LockByTime(1.5f);

        // 새 블록 생성 후 연결
        BlockUFOMix wildMixBlock = _blockFactory.GetBlock(targetCode) as BlockUFOMix;
        // Passes the non-UFO block and its slot to the new block, before the block is returned to
        // the factory below.
        wildMixBlock.SetFeeds(targetBlock, targetSlot);

        firstSlot.AddBlock(wildMixBlock);

        // Puts the new block on the "Block" layer with order 1.
        wildMixBlock.ChangeLayer("Block", 1);

        wildMixBlock.SetMatchingCode(matchingCode);

        // Every UFO combination uses the Rocket×2 effect name, trigger prefix and 0.717 s delay.
        PlayMergeEffect(
            block1,
            block2,
            firstSlot,
            "FX_Block_RxR",
            "Block_RxR_",
            0.717f,
            () =>
            {
                wildMixBlock.Run();
            }
        );

        // 사용된 블록 환원
        _blockFactory.ReturnBlock(block1);
        _blockFactory.ReturnBlock(block2);
    }

    private void CreateUFOGeneralBlock(Block block1, Block block2)
    {
        BlockUFO ufo;
        Block normalBlock;

        if (block1 is BlockUFO)
        {
            ufo = block1 as BlockUFO;
            normalBlock = block2;
        }
        else
        {
            ufo = block2 as BlockUFO;
            normalBlock = block1;
        }

        // The UFO is not detached or returned here; it stays in its slot and runs there.
        var ufoSlot = ufo.getConnectedSlot();
        var normalBlockSlot = normalBlock.getConnectedSlot();

        // The UFO takes the other block's plain code, not its matching code, as the code to act
        // on.
        ufo.SetMatchingCode(normalBlock.code);

        ufo.Run();
        ufoSlot.OnMatching();
    }
    #endregion

    #region MergeMotion   
    /// <summary>
    /// 부드러운 결합을 처리한다.
    /// </summary>
    /// <param name="selectedBlock"></param>
    /// <param name="subBlock"></param>
    /// <param name="onComplete"></param>
    public void MergeToSpecialBlock(Block selectedBlock, Block subBlock, System.Action onComplete)
    {
        // Both positions are read once up front, so the tweens use where the blocks stood when the
        // merge began.
        Vector3 destPos = selectedBlock.transform.position;
        Vector3 subPos = subBlock.transform.position;

        // Finds a point 0.3 units behind the sub block, away from the destination. Example:
        // destination (0,0) and sub at (1,0) give (1.3,0). The block moves there in 0.1 s, then to
        // the destination in 0.3 s.
        Vector3 pullBackVector = (destPos - subPos).normalized * -0.3f + subPos;

        subBlock.transform.DOMove(pullBackVector, 0.1f).OnComplete(() =>
        {
            // onComplete runs only after both moves, about 0.4 s after the call.
            subBlock.transform.DOMove(destPos, 0.3f).OnComplete(() =>
            {
                onComplete();
            });
        });
    }

    #endregion

    #region 블록 수정
    /// <summary>
    /// Either order is accepted, so rocket-then-TNT and TNT-then-rocket lead to the same
    /// combination.
    /// </summary>
    private bool IsRocketTNT(string code1, string code2)
    {
        return (code1.Equals(GameDefine.ROCKET) && code2.Equals(GameDefine.TNT))
                || (code2.Equals(GameDefine.ROCKET) && code1.Equals(GameDefine.TNT));
    }

    private bool IsRocketx2(string code1, string code2)
    {
        return (code1.Equals(GameDefine.ROCKET) && code2.Equals(GameDefine.ROCKET));
    }

    private bool IsTNTx2(string code1, string code2)
    {
        return (code1.Equals(GameDefine.TNT) && code2.Equals(GameDefine.TNT));
    }

    private bool IsBoomerangX2(string code1, string code2)
    {
        // Both codes must be BOOMERANG; the pair tests from here on use string.Compare instead of
        // Equals.
        return string.Compare(code1, GameDefine.BOOMERANG) == 0 && string.Compare(code2, GameDefine.BOOMERANG) == 0;
    }

    private bool IsRocketBoomerang(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.ROCKET) == 0 && string.Compare(code2, GameDefine.BOOMERANG) == 0)
                || (string.Compare(code2, GameDefine.ROCKET) == 0 && string.Compare(code1, GameDefine.BOOMERANG) == 0);
    }

    private bool IsTNTBoomerang(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.TNT) == 0 && string.Compare(code2, GameDefine.BOOMERANG) == 0)
                || (string.Compare(code2, GameDefine.TNT) == 0 && string.Compare(code1, GameDefine.BOOMERANG) == 0);
    }

    private bool IsUFORocket(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.UFO) == 0 && string.Compare(code2, GameDefine.ROCKET) == 0)
        || (string.Compare(code2, GameDefine.UFO) == 0 && string.Compare(code1, GameDefine.ROCKET) == 0);
    }

    private bool IsUFOBoomerang(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.UFO, System.StringComparison.Ordinal) == 0 && string.Compare(code2, GameDefine.BOOMERANG) == 0)
        || (string.Compare(code2, GameDefine.UFO) == 0 && string.Compare(code1, GameDefine.BOOMERANG) == 0);
    }

    private bool IsUFOTNT(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.UFO) == 0 && string.Compare(code2, GameDefine.TNT) == 0)
            || (string.Compare(code2, GameDefine.UFO) == 0 && string.Compare(code1, GameDefine.TNT) == 0);
    }

    private bool IsUfOx2(string code1, string code2)
    {
        return (string.Compare(code1, GameDefine.UFO) == 0 && string.Compare(code2, GameDefine.UFO) == 0);
    }
    #endregion

    #region IController
    /// <summary>
    /// No per-level setup is needed; the dependencies come from Start.
    /// </summary>
    public void Init()
    {
    }

    public void LevelStart()
    {
    }

    public void LevelFinish()
    {
    }
    #endregion
}
