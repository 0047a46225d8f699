/*
 * Computes and banks the level-clear reward. StartFinale starts from 500 coins, adds a fixed
 * amount for each special block left on the board and a table-driven amount for remaining moves,
 * then stores the total in IngameDataStorage. It then credits the user, advances their level and
 * raises ON_COMPLETE_FINALE. Start must run first to cache the map manager.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class FinaleController : EventDispatcher
{
    public static string ON_COMPLETE_FINALE = "on_complete_finale";

    [SerializeField] private FinaleCoinDB finaleMoveCoinDB;

    BlockFactory _blockFactory;
    MapDataManager _mapDataManager;

    public const int DEF_DefaultClearRewardCoin = 500;
    int totalCoin;

    void Start()
    {
        _blockFactory = Singleton<BlockFactory>.Instance;
        _mapDataManager = Singleton<MapDataManager>.Instance;
    }

    public void SkipFinale()
    {
    }

    public int StartFinale()
    {
        totalCoin = DEF_DefaultClearRewardCoin;
        ConvertRemainSpBlockToCoin();
        ConvertRemainMoveCountToCoin();

        Singleton<IngameDataStorage>.Instance.totalCoin = totalCoin;
        SaveCoinToGlobalStorage();
        PlayFinaleEffect();

        return totalCoin;
    }

    private void SaveCoinToGlobalStorage()
    {
        // Without user info the total is only stored in-game: no coins are credited, no life is
        // added and the level is not advanced.
        if (DataManager.UserInfo != null)
        {
            AppEventManager.AppEvent_COIN_EARNED(DataManager.UserInfo.GetCurrentGameLevel(),totalCoin ,true);
            DataManager.UserInfo.MoveToNextGameLevel();
            DataManager.UserInfo.EarnCoin(totalCoin);
            Singleton<LifeSystem>.Instance.AddLife(1);
            DataManager.StatisticInfo.LevelClear();
        }
    }

    private void PlayFinaleEffect()
    {
        DispatchEvent(ON_COMPLETE_FINALE);
    }

    private void ConvertRemainSpBlockToCoin()
    {
        List<TileSlot> tileSlots = _mapDataManager.GetAllSpecialBlockTiles();

        // Values per remaining special: boomerang 2, rocket 3, TNT 4, UFO 6; for example, two
        // rockets and a UFO add 12.
        for (int i = 0; i < tileSlots.Count; ++i)
        {
            Block block = tileSlots[i].getBlock();
            if (block is BlockBoomerang)
            {
                totalCoin += 2;
            }
            else if (block is BlockRocket)
            {
                totalCoin += 3;
            }
            else if (block is BlockTNT)
            {
                totalCoin += 4;
            }
            else if (block is BlockUFO)
            {
                totalCoin += 6;
            }
        }
    }

    private void ConvertRemainMoveCountToCoin()
    {
        var moveCount = Singleton<IngameDataStorage>.Instance.moveCount.Value;
        float totalMoveCoin = finaleMoveCoinDB.GetCoin(moveCount);
        // The cast truncates the table's float toward zero, so 12.9 adds 12.
        totalCoin += (int) totalMoveCoin;
    }
}
