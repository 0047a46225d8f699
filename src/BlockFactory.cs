using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Factory class for create all general block & spetial block from pool.
/// 일반 블록과 특수 블록의 생산을 담당하는 클래스.
/// </summary>
public class BlockFactory : Singleton<BlockFactory>
{
    [SerializeField]
	private BlockSpecDB blockSpecDB; // for get block spec by code

    private HSPoolManager _poolManager; // for pool spawn & despawn

    private int _dropGeneralBlockTotalPercent; // 일반 블록 생성 확률 합계
    private List<BlockCodeAndCount> _generalBlockPercentage; // 코드번호, 생성확률, 현재 레벨에 배치된 수를 가진 클래스를 정보를 리스트에 저장해둠

    List<Block> _activatedBlocks = new List<Block>(); // 생성된 블록들

    void Awake()
    {
        _poolManager = Singleton<HSPoolManager>.Instance;
    }

    // 0-1. 게임 레벨이 시작할 때 생성되는 블록들을 생성한다
    public void LevelStart()
    {
        InitGeneralBlockCreationPro(); // 일반 블록 생성 확률 초기화(읽기)
    }

    // 0-2. 게임 실행중, 필드에 있는 블록을 각 코드, 위치 에 맞게 생성한다
    public Block GetBlockOnLevelStart(string code) // 상자, 잠긴 블록등 레벨 시작시 필요한 블럭을 생산
    {
        Block block = null;
        block = GetBlock(code);

        if (block is SpecialBlock)
        {
            (block as SpecialBlock).UseCreateEffect = false;
        }

        return block;
    }

    // 0-3. 레벨이 시작 후, 드랍 생산시 일반 블록 생성을 실행
    public string GetCode()
    {
        return GetGeneralBlockCodeByPercent(); 
    }

    /////---------------------------- 각 코드별로 블록을 새로 생성하는 함수 ----------------------------------
    /// <summary>
    /// 블록 코드에 배정된 특징에 따라 다른 블럭을 생성해주는 함수
    /// </summary>
    /// <returns>The block.</returns>
    /// <param name="code">Code.</param>
    /// common
    public Block GetBlock(string code)
    {
        // Extended codes are reduced to their base code to look up the spec and prefab; the full
        // code is kept to set per-block values afterwards.
        string blockCode = CheckExtendBlockCode(code); // CheckExtendBlockCode : 블록의 코드 값을. 2글자를 넘긴 코드를 재조정
        string blockName = blockSpecDB.getBlockSpec(blockCode).prefab.name; // 로케트를 z -로케트,x - 로케트로 구분해서 생산하는. 블럭 이름 : 피벗 중에서 블럭을 구분한 값
        Block block = _poolManager.GetBlock(blockName).GetComponent<Block>(); // 블럭이름은 '블럭코드'의 '블럭명칭'이 저장되있으며, 캐싱된 오브젝트 pool에서 block을 스폰( 생산 )
        BlockSpec spec = blockSpecDB.getBlockSpec(blockCode);

        block.SetData(spec);

        // Every block handed out is tracked so LevelFinish can return all of them to the pool.
        _activatedBlocks.Add(block);
        block.ShowFromPool();


        // Extra values are set only when the code was reduced, since only then does it carry
        // direction, colour or life information.
        if (!blockCode.Equals(code))
        {
			SetBlockExtendsValue(block, code); // 코드 활용. 블럭의 추가 속성값(로케트, 캔디의 종류)을 정해주는 함수
        }

        return block;
    }

    /// <summary>
    /// 새로 생산될 블록의 코드가, 코드에서 기술된 형태대로 추가 정보를 가지게 만들어주는 함수
    /// </summary>
    /// <returns>The extend block code.</returns>
    /// <param name="code">Code to check.</param>
    private string CheckExtendBlockCode(string code)
    {
		// Rocket, boomerang and TNT are recognised by their first character alone. The wood check
		// reads two characters and other checks read three, so a code must be at least two
		// characters long.
		string prefix = code[0].ToString();
		if (prefix.Equals(GameDefine.ROCKET, StringComparison.Ordinal))
        {
            return GameDefine.ROCKET;
        }
        if (prefix.Equals(GameDefine.BOOMERANG, StringComparison.Ordinal))
        {
            return GameDefine.BOOMERANG;
        }
        if (prefix.Equals(GameDefine.TNT, StringComparison.Ordinal))
        {
            return GameDefine.TNT;
        }
        if (code.Length > 2 && code.Substring(0, 3) == GameDefine.BLOCK_TOASTER_DEFAULT_CODE)
        {
            return GameDefine.BLOCK_TOASTER_DEFAULT_CODE;
        }

        if (code.Substring(0, 2) == GameDefine.BLOCK_WOOD_DEFAULT_CODE)
        {
            return GameDefine.BLOCK_WOOD_DEFAULT_CODE;
        }

        if (code.Length > 2)
		{
			var codePrefix = code.Substring(0, 3);
			if (codePrefix.Equals(GameDefine.BLOCK_PUDDING_DEFAULT_CODE))
			{
				return GameDefine.BLOCK_PUDDING_DEFAULT_CODE;
			}
			if (codePrefix.Equals(GameDefine.BLOCK_BRICK_RED_DEFAULT_CODE))
			{
				return GameDefine.BLOCK_BRICK_RED_DEFAULT_CODE;
			}
			if (codePrefix.Equals(GameDefine.BLOCK_BRICK_GRAY_DEFAULT_CODE))
			{
				return GameDefine.BLOCK_BRICK_GRAY_DEFAULT_CODE;
			}
			if (codePrefix.Equals(GameDefine.BLOCK_ROPE_DEFAULT_CODE))
			{
				return GameDefine.BLOCK_ROPE_DEFAULT_CODE;
			}
			if (codePrefix.Equals(GameDefine.BLOCK_ACRYLIC_DEFAULT_CODE))
			{
				return GameDefine.BLOCK_ACRYLIC_DEFAULT_CODE;
			}
		}

        return code;
    }

	/// <summary>
	/// 블록을 받아와 각 코드별로 추가된 속성값을 설정해준다
	/// </summary>
	/// <param name="block"></param>
	/// <param name="code"></param>
	/// common
	private void SetBlockExtendsValue(Block block, string code)
    {
        if (block is BlockRocket) 
        {
            (block as BlockRocket).SetDirection(code);
        }

		// Special blocks other than UFOs take their colour from the code's last two characters, or
		// a weighted random general code when the code ends in "r".
		if (block is SpecialBlock && !(block is BlockUFO))
        {
            string matchingCode = string.Empty;

            // 만약 캔디 속성 지정코드에 'r'이라면
            if (code.Substring(code.Length - 1, 1).Equals("r"))
            {
                // 색상을 랜덤으로 정해준다
                matchingCode = GetRandomMatchingCode();
            }
            else // 아니라면 지정된 숫자 코드대로 캔디 색상을 지정해준다
            {
                matchingCode = code.Substring(code.Length - 2, 2);
            }
            (block as SpecialBlock).SetMatchingCode(matchingCode);
            return;
        }

        if (block is IHPBlock)
        {
            int blockLife = 1;  // common
            if (!code.Equals(GameDefine.BLOCK_WOOD_DEFAULT_CODE))
            {
                // Life is the code's last digit, so a single-digit HP from 0 to 9; the bare wood
                // code has no digit and gets 1.
                blockLife = int.Parse(code.Substring(code.Length - 1, 1));
            }
            else
            {
                UnityEngine.Debug.Log("test");
                blockLife = 1;
            }
            (block as IHPBlock).SetHP(blockLife);
        }
    }

    /// <summary>
    /// If use block, effector, despawn& return to pool
    /// 삭제된 블록을 풀로 되돌림
    /// </summary>
    /// <param name="block">Effect object</param>
    public void ReturnBlock(Block block)
	{
        block.OnReturnToPool();
        _activatedBlocks.Remove(block);
        _poolManager.ReturnBlock(block);
    }

    /// <summary>
    /// 해당 블록이 충돌된 순간 UFO를 생성해주는 함수
    /// 심플 코드로 랜덤 블록 생성코드를 지정.
    /// </summary>
    /// <returns>랜덤 UFO 블록</returns>
    /// common
    public Block GetRandomUFO()
    {
        string code = GetGeneralBlockCodeByPercent(); // 일반 블록의 코드를 받아와
        // A UFO code is "u" plus the second character of a general block code, so general codes
        // must carry their colour at index 1.
        string simpleCode = "u" + code[1]; // UFO를 특표하는 U에 블록코드의 숫자부를 합쳐서 새로운 코드 생성

        return GetBlock(simpleCode); // 생성된 코드로 블루을 생성하여 리턴해준다
    }

    public string GetRandomMatchingCode()
    {
        return GetGeneralBlockCodeByPercent();
    }

    public Block GetRandomBlock()
    {
        string code = GetGeneralBlockCodeByPercent();
        return GetBlock(code);
    }

    private void InitGeneralBlockCreationPro()
    {
        List<BlockCodeAndCount> allBlockCodeAndCount = Singleton<MapDataManager>.Instance.allDropBlockCodeAndCount;
        _dropGeneralBlockTotalPercent = Singleton<MapDataManager>.Instance.dropGeneralBlockTotalPercent;

        _generalBlockPercentage = allBlockCodeAndCount.Where(b => MapDataManager.IsGeneralBlockCode(b.code)).ToList();
    }

    public string GetGeneralBlockCodeByPercent()
    {
        List<BlockCodeAndCount> allBlockCodeAndCount = Singleton<MapDataManager>.Instance.allDropBlockCodeAndCount;
        int percentSum = 0;
        string selectedBlockCodeByPercent = "";

        // Random.Range with ints excludes the upper bound, so with weights 30, 50 and 20 (total
        // 100) a roll of 0 to 29 picks the first, 30 to 79 the second, and 80 to 99 the third.
        float randomPercent = Mathf.Round((float)UnityEngine.Random.Range(0, _dropGeneralBlockTotalPercent));

        // 일반 블록의 생성 확률에 따라 코드를 리턴
        foreach (BlockCodeAndCount blockCodeAndCount in _generalBlockPercentage)
        {
            percentSum += blockCodeAndCount.percentage;

            if (randomPercent < percentSum)
            {
                selectedBlockCodeByPercent = blockCodeAndCount.code;
                return selectedBlockCodeByPercent;
            }
        }

        // If the weights never reach the roll, for example when the total is zero, the code falls
        // back to a uniform pick over all drop codes, general or not.
        if (selectedBlockCodeByPercent == "")
        {
            int randomIndex = UnityEngine.Random.Range(0, allBlockCodeAndCount.Count);
            return allBlockCodeAndCount[randomIndex].code;
        }

        return "";
    }

    public void LevelFinish()
    {
        // The list is copied because ReturnBlock removes entries from it.
        foreach (var block in _activatedBlocks.ToArray())
        {
            ReturnBlock(block);
        }
    }
}
