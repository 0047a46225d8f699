using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using NorlaNex;

/// <summary>
/// 결제 과정을 나타내는 열거형입니다.
/// </summary>
public enum IAP_PURCHASE_STEP
{
    UI_CLICK,           // 구매 버튼 클릭
    IAP_REQUEST,        // IAP 요청
    IAP_SUCCES,         // IAP 성공
    IAP_FAIL,           // IAP 실패
    PURCHASE_SUCCESS,   // 구매 성공
    PURCHASE_FAIL,      // 구매 실패
    RESTORE_REQUEST,    // 구매 복구 요청
    RESTORE_SUCCES,     // 구매 복구 완료
    RESTORE_FAIL        // 구매 복구 실패
};

public static class AppEventManager
{
    /// <summary>
    /// Every event reuses this one dictionary, cleared at the start of each call, so event calls
    /// must not overlap or run on several threads.
    /// </summary>
    static Dictionary<string, object> dicParam = new Dictionary<string, object>();
    static TLog myLog = new TLog("AppEvent", true);

    static bool isFirstPlay = false;
    static int cutscentCounter = 0;

    /// <summary>
    /// 최초 진입 여부를 판단하여 반환합니다.
    /// </summary>
    /// <returns>true 첫 진입일 경우</returns>
    public static bool IsFirstPlay()
    {
        // The first call writes the key below. Without this cached flag, every later call in the
        // same launch would find the key and wrongly report false.
        if (isFirstPlay) return true;

        string keyName = "FirstOpen";

        // Only the key's presence is checked; the stored 1 is never read.
        if (PlayerPrefs.HasKey(keyName)) return false;
        PlayerPrefs.SetInt(keyName, 1);
        isFirstPlay = true;
        return true;
    }

    /// <summary>
    /// 아이템 구매 상태와 관련된 앱 이벤트 전송
    /// </summary>
    /// <param name="receiptID">-1인 경우 RECEIPT_ID를 N/A로 설정</param>
    /// <param name="restoreError">공백인 경우 RESTORE_ERROR를 N/A로 설정</param>
    public static void AppEvent_PURCHASE(string productID, IAP_PURCHASE_STEP step, int receiptID = -1, string restoreError = "")
    {
        dicParam.Clear();
        // Add is safe right after Clear; the remaining keys use the indexer. An unlisted step
        // value leaves STEP absent.
        dicParam.Add("PLAYER_UID", SystemInfo.deviceUniqueIdentifier);

        switch (step)
        {
            case IAP_PURCHASE_STEP.UI_CLICK:
                dicParam["STEP"] = "0: BUY_BUTTON CLICK";
                break;
            case IAP_PURCHASE_STEP.IAP_REQUEST:
                dicParam["STEP"] = "1 - 0: IAP_REQUEST";
                break;
            case IAP_PURCHASE_STEP.IAP_SUCCES:
                dicParam["STEP"] = "1 - 1: IAP_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.IAP_FAIL:
                dicParam["STEP"] = "1 - 2: IAP_FAILED";
                break;
            case IAP_PURCHASE_STEP.PURCHASE_SUCCESS:
                dicParam["STEP"] = "2 - 1: PURCHASE_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.PURCHASE_FAIL:
                dicParam["STEP"] = "2 - 2: PURCHASE_FAILED";
                break;
            case IAP_PURCHASE_STEP.RESTORE_REQUEST:
                dicParam["STEP"] = "3 - 1: RESTORE_REQUEST";
                break;
            case IAP_PURCHASE_STEP.RESTORE_SUCCES:
                dicParam["STEP"] = "3 - 2: RESTORE_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.RESTORE_FAIL:
                dicParam["STEP"] = "3 - 3: RESTORE_FAILED";        
                break;
            default:
                break;
        }

        // -1 is the "no receipt" sentinel; any other value, including 0, is sent as the number.
        if (-1 == receiptID) dicParam["RECEIPT_ID"] = "N/A";
        else dicParam["RECEIPT_ID"] = receiptID;

        dicParam["PRODUCT_ID_INTERNAL"] = productID;

        if (string.IsNullOrEmpty(restoreError)) dicParam["RESTORE_ERROR"] = "N/A";
        else dicParam["RESTORE_ERROR"] = restoreError;

        SendEvent("PURCHASE_STEP", dicParam);
    }
    
    /// <summary>
    /// 유저가 첫 번째로 게임을 실행한 이후의 총 누적 시간입니다.
    /// </summary>
    public static void AppEvent_FIRST_SESSION_TIME(int time)
    {
        // Sent only during the first launch; later launches send nothing.
        if (!IsFirstPlay())
        {
            return;
        }

        dicParam.Clear();
        dicParam.Add("SESSION_TIME_SO_FAR", time);
        dicParam.Add("PLAYER_UID", SystemInfo.deviceUniqueIdentifier);

        // time is also passed as valueToSum, so the event carries it as a summable value as well
        // as a parameter.
        SendEvent("FIRST_SESSION_TIME", dicParam, time);
    }

    /// <summary>
    /// 앱 시작 로딩 단계
    /// STEP - String/Text -- 단계를 설명하는 텍스트
    /// </summary>
    /// <param name="step">event에서 step은 단계 별로 다르게 설정</param>
    public static void AppEvent_INITIAL_LAUNCH_FUNNEL(string step)
    {
        if (!IsFirstPlay())
        {
            return;
        }

        dicParam.Clear();
        dicParam.Add("STEP", step);
        dicParam.Add("PLAYER_UID", SystemInfo.deviceUniqueIdentifier);
        dicParam.Add("TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS", Mathf.RoundToInt(Time.realtimeSinceStartup));
        dicParam.Add("PLATFORM", Singleton<SettingValues>.Instance.DeviceType);

        SendEvent("INITIAL_LAUNCH_FUNNEL", dicParam);
    }

    /// <summary>
    /// 첫 접속 후 Object 시나리오. order를 F/U 한다. (일반적인 로그가 아님)
    /// 한 Scene 내의 Funnel에 따라서 Order가 겹쳐서는 안된다.
    /// </summary>
    public static void AppEvent_INITIAL_LAUNCH_FUNNEL_OBJ(string step)
    {
        if (!IsFirstPlay()) return;

        // Example: counter 3 and step "Intro" give "03.Intro". D2 pads only to two digits, so from
        // 100 on, text sorting of STEP breaks.
        string stepText = string.Format("{0:D2}.{1}", cutscentCounter, step);

        dicParam.Clear();
        dicParam.Add("STEP", stepText);
        dicParam.Add("PLAYER_UID", SystemInfo.deviceUniqueIdentifier);
        dicParam.Add("TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS", Mathf.RoundToInt(Time.realtimeSinceStartup));
        dicParam.Add("PLATFORM", Singleton<SettingValues>.Instance.DeviceType);

        SendEvent("INITIAL_LAUNCH_FUNNEL_OBJ", dicParam);

        // Incremented after sending, so the first event gets 00. The static counter restarts at 0
        // each launch.
        cutscentCounter++;
    }

    /// <summary>
    /// 유저가 레벨에 돌입했으면 로그를 보냅니다.
    /// </summary>
    public static void AppEvent_LEVEL_STARTED(int currentLevel, int gameMode)
    {   
        dicParam.Clear();
        dicParam.Add("LEVEL_NUMBER", currentLevel);             // 현재 레벨 수
        dicParam.Add("LEVEL_GAME_MODE", GameDefine.GetGameModeString(gameMode));
        dicParam.Add("DEVICE_PLATFORM", Singleton<SettingValues>.Instance.DeviceType);
        dicParam.Add("PREVIOUSLY_FAIL_COUNT", DataManager.StatisticInfo.current_level_fail_count);
        dicParam.Add("PLAYER_LIFE_REMAINS", Singleton<LifeSystem>.Instance.CurrentLifeCount + 1);
        SendEvent("LEVEL_STARTED", dicParam);
    }

    /// <summary>
    /// 유저가 레벨 클리어 했을 때 로그를 보냅니다.
    /// </summary>
    /// <param name="earnCoinTotal">획득한 Coin의 총양, 보너스 타일을 제외한 양</param>
    /// <param name="earnCoinBonus">레벨 보너스로 획득한 코인 양</param>
    /// <param name="playTime">플레이 시간 in seconds</param>
    public static void AppEvent_LEVEL_CLEARED(int currentLevel, int gameMode, int earnCoinTotal, int earnCoinBonus, int playTime)
    {
        dicParam.Clear();
        dicParam.Add("LEVEL_NUMBER", currentLevel);
        dicParam.Add("LEVEL_GAME_MODE", GameDefine.GetGameModeString(gameMode));
        dicParam.Add("COIN_EARNED_TOTAL", earnCoinTotal);
        dicParam.Add("COIN_BONUS", earnCoinBonus);
        dicParam.Add("DEVICE_PLATFORM", Singleton<SettingValues>.Instance.DeviceType);
        dicParam.Add("PREVIOUSLY_FAIL_COUNT", DataManager.StatisticInfo.current_level_fail_count);
        dicParam.Add("PLAYTIME_IN_SECONDS", playTime);
        dicParam.Add("PLAYER_LIFE_REMAINS", Singleton<LifeSystem>.Instance.CurrentLifeCount + 1);
        SendEvent("LEVEL_CLEARED", dicParam);
    }

    /// <summary>
    /// 유저의 스테이지 실패 시 로그를 보냅니다.
    /// </summary>
    /// <param name="playTime">플레이 시간, in seconds</param>
    public static void AppEvent_LEVEL_FAILED(int currentLevel, int gameMode, int playTime)
    {
        dicParam.Clear();
        dicParam.Add("LEVEL_NUMBER", currentLevel);
        dicParam.Add("LEVEL_GAME_MODE", GameDefine.GetGameModeString(gameMode));
        dicParam.Add("DEVICE_PLATFORM", Singleton<SettingValues>.Instance.DeviceType);
        dicParam.Add("PREVIOUSLY_FAIL_COUNT", DataManager.StatisticInfo.current_level_fail_count);
        dicParam.Add("PLAYTIME_IN_SECONDS", playTime);
        SendEvent("LEVEL_FAILED", dicParam);
    }

    /// <summary>
    /// 유저가 보상으로 코인을 획득했을 때 로그를 보냅니다.
    /// </summary>
    /// <param name="coinAmount">얻은 coin 수</param>
    /// <param name="isNormal">획득한 코인이 normal이면 true</param>
    public static void AppEvent_COIN_EARNED(int currentLevel, int coinAmount, bool isNormal)
    {
        dicParam.Clear();
        dicParam.Add("HOW_MANY_COIN", coinAmount);
        dicParam.Add("LEVEL_NUMBER", currentLevel);
        dicParam.Add("EARNED_BY", isNormal ? "Normal" : "Bonus");
        SendEvent("COIN_EARNED", dicParam);
    }

    /// <summary>
    /// valueToSum stays null unless the caller passes one.
    /// </summary>
    private static void SendEvent(string eventName, Dictionary<string, object> param, float? valueToSum = null)
    {
        FB.LogAppEvent(eventName, valueToSum, param);
    }
}
