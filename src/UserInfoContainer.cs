/*
 * Defines the saved user data and the operations on it. UserInfoToSave is the root written to the
 * user cache file. It holds basic info with coins, cash and items, play statistics, options, shop
 * data, lives, registration time and completed tutorials. UserInfoContainer adds getters and
 * currency and level operations that read and write myInfo, so myInfo must be loaded before they
 * run. The other types are serializable records for decoration items, cutscene lines and shop
 * items, and ItemInfo also pushes count changes to observers.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using NorlaNex;

[System.Serializable]
public class UserBasicInfo
{
    public string ca_uid;

    public int current_game_level;

    public int coin;

    public int cash;
}

[System.Serializable]
public class UserInfo : UserBasicInfo
{
    public List<ItemInfo> myItemList;
}

[System.Serializable]
public class DecorationItem
{
    public int itemID;
}

[System.Serializable]
public class DecorationItemDetail : DecorationItem
{
    public string spriteName;

    public Vector3 pos;

    public GameObject prefItem;
}

[System.Serializable]
public class CutsceneScript
{
    public string textKey;

    public string characterName;

    public EnumCharacter type;

    //이미지 배치위치
    public byte pos;

}


[System.Serializable]
public class CutsceneScriptContainer
{
    public int cutsceneID;

    public CutsceneScript[] cutsceneInfo;

    public bool isAbleToSkip;
}

[System.Serializable]
public class ItemInfo
{
    public int iid;

    public int item_cnt;

    public int bundle_1_cnt;

    public int bundle_1_price;

    public int bundle_2_cnt;

    public int bundle_2_price;

    public int bundle_3_cnt;

    public int bundle_3_price;

    public string desc;

    public string name;

    /// <summary>
    /// UpdateCount keeps item_cnt and the observer in step; setting item_cnt directly does not
    /// notify subscribers.
    /// </summary>
    public ReactiveProperty<int> itemCountObserver = new ReactiveProperty<int>();

    public void UpdateCount(int count)
    {
        item_cnt = count;
        itemCountObserver.Value = count;
    }
}

[System.Serializable]
public class UserStatisticInfo
{
    public int current_level_fail_count;

    public int current_level_try_count;

    public int boughtMove;

    public int boughtStartPack;

    public int starter_back_last_close_day;

    public int LifeNotificationSendDate;

    public int level_try_all_count_this_session;

    public int isPaymentUser;

    /// <summary>
    /// Each start counts toward both the current level and this session; LevelClear resets only the
    /// per-level counts.
    /// </summary>
    public void LevelStart()
    {
        current_level_try_count++;
        level_try_all_count_this_session++;
    }
    public void LevelFail()
    {
        current_level_fail_count++;
    }

    public void LevelClear()
    {
        current_level_try_count = 0;
        current_level_fail_count = 0;
    }
}

[System.Serializable]
public class UserInfoToSave : DataContainerBase
{
    public bool is_new;

    public UserInfo myInfo;

    public UserStatisticInfo statisticInfo;

    public List<OptionInfo> optionList;

    public ShopInfo shopInfo;

    public LifeInfo lifeData;

    public long regDate;

    public List<Enum_TutorialCode> tutorialProgressList;

    public UserInfoToSave() : base(false, "cacheUserInfo.dat")
    {
    }

    public override void SaveDataToTextFile()
    {
        // The session count is zeroed before each save, in memory as well, so a saved file always
        // holds 0 there.
        statisticInfo.level_try_all_count_this_session = 0;
        base.SaveDataToTextFile();
    }
}

[System.Serializable]
public class UserInfoContainer : UserInfoToSave
{
    public UserInfoContainer()
    {
    }

    public UserInfoContainer(UserInfoToSave data)
    {
    }

    public string GetCAUID()
    {
        return myInfo.ca_uid;
    }

    public void SetCAUID(string newCA_UID)
    {
        myInfo.ca_uid = newCA_UID;
    }

    public int GetCurrentGameLevel()
    {
        return myInfo.current_game_level;
    }

    public int MoveToNextGameLevel()
    {
        Debug.LogError("Max level 처리 필요");
        // The level stops at 120: at 120 or above the current level comes back unchanged,
        // otherwise it is raised by one and the new value is returned.
        if (myInfo.current_game_level >= 120)
        {
            return myInfo.current_game_level;
        }
        return ++myInfo.current_game_level;
    }

    public void UpdateTutorialProgress(Enum_TutorialCode tutorialCode)
    {
        if (tutorialProgressList == null)
        {
            tutorialProgressList = new List<Enum_TutorialCode>();
        }
        // No duplicate check; a repeated code is stored again, which Contains still handles.
        tutorialProgressList.Add(tutorialCode);
    }

    public bool TutorialAvailibilityCheck(Enum_TutorialCode tutorialCode)
    {
        // Needs tutorialProgressList to exist, and only UpdateTutorialProgress creates it when
        // null; true when the code has not been recorded.
        return !tutorialProgressList.Contains(tutorialCode);
    }

    public bool IsEnoughToSpendCoin(int price)
    {
        return (myInfo.coin >= price);
    }

    public bool IsEnoughToSpendCash(int price)
    {
        return (myInfo.cash >= price);
    }

    public int SpendCoin(int amount)
    {
        // When short, the balance is left as is and returned, so with 500 coins SpendCoin(800)
        // returns 500; callers check IsEnoughToSpendCoin to tell the cases apart.
        if (!IsEnoughToSpendCoin(amount))
        {
            Debug.LogError("coin is not emough");
            return myInfo.coin;
        }
        myInfo.coin -= amount;
        return myInfo.coin;
    }
   
    public int SpendCash(int amount)
    {
        // Same rule as SpendCoin, applied to cash.
        if (!IsEnoughToSpendCash(amount))
        {
            Debug.LogError("cash is not emough");
            return myInfo.cash;
        }
        myInfo.cash -= amount;
        return myInfo.cash;
    }

    public int EarnCash(int amount)
    {
        // No upper limit is checked when adding.
        myInfo.cash += amount;
        return myInfo.cash;
    }

    public int EarnCoin(int amount)
    {
        myInfo.coin += amount;
        return myInfo.coin;
    }

    public UserInfo GetnrateInitialData()
    {
        // Builds a new starting record with level 1 and 800 coins without assigning it to myInfo.
        return new UserInfo
        {
            ca_uid = "1",

            current_game_level = 1,

            coin = 800,

            cash = 0,

            myItemList = new List<ItemInfo>()
        };
    }
}
