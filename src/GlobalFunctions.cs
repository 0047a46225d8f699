/*
 * Static helpers for building asset names and numeric item codes, formatting durations and
 * amounts, and converting to and from Unix seconds. The two Unix conversions share one UTC epoch
 * field, and IsOffline is a shared mutable flag that starts as true.
 */
using System;
using UnityEngine;


public class GlobalFunctions
{
    private static readonly DateTime minTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static bool IsOffline = true;

    public static string GetSceneName(int enumParam)
    {
        string nameScene = "";

        return nameScene;
    }

    /// <summary>
    /// 슬롯에 표시되는 타입 이미지 아틀라스 이름을 반환합니다.
    /// </summary>
    /// <param name="slotType"></param>
    /// <returns></returns>
    public static string GetSlotTypeImageName(byte slotType)
    {
        return $"SlotIcon_{slotType}";
    }

    public static string GetSlotImageIconName(int id)
    {
        return $"{id}_icon";
    }

    public static string GetSlotImageName(int id)
    {
        return $"{id}_img";
    }

    /// <summary>
    /// 장착하는 슬롯의 code입니다.
    /// </summary>
    /// <returns>슬롯 상품 코드</returns>
    public static int GetSlotItemCode(int episodeNo, int episodeSubNo, int slotNo, int imageIdx)
    {
        // Worked example: episode 2, sub 3, slot 0, image 0 gives 10000000 + 20000 + 3000 + 10 + 1
        // = 10023011. The slot and image fields stay separate only while episodeSubNo is below 10
        // and imageIdx is below 9.
        return 10000000 + episodeNo * 10000 + episodeSubNo * 1000 + (slotNo + 1) * 10 + imageIdx + 1;
    }

    /// <summary>
    /// 수집 에피소드의 code입니다. 수집 슬롯 0+{에피소드 번호}+{서브 번호}의 형식으로 되있습니다.
    /// Ex) 에피소드 번호=2, 서브번호=3인 슬롯의 경우 10023이다
    /// </summary>
    /// <returns>슬롯 에피소드 코드</returns>
    public static int GetEpisodeCode(int episodeNo, int episodeSubNo)
    {
        return 10000 + (episodeNo * 10) + episodeSubNo;
    }

    public static string GetTimeString(int seconds)
    {
        string totalTimeString;
        // Example: 3725 seconds gives hours 1 and "01:02:05", while 125 seconds gives "02:05" with
        // no hour field.
        int hours = seconds / 3600;
        if (hours > 0)
            totalTimeString = $"{hours:00}:{((seconds % 3600) / 60):00}:{((seconds % 3600) % 60):00}";
        else
            totalTimeString = $"{(seconds % 3600) / 60:00}:{(seconds % 3600) % 60:00}";
        return totalTimeString;
    }

    public static string GetAmountWithComma(int amount)
    {
        // Format "n0" uses the current culture's group separator and no decimals, so 1234567
        // becomes "1,234,567" under en-US.
        return amount.ToString("n0");
    }

    public static long ToUnixTime(DateTime date)
    {
        // DateTime subtraction ignores Kind, so a local time is measured as if it were UTC;
        // Convert.ToInt64 rounds any fractional seconds to the nearest whole second.
        return Convert.ToInt64((date - minTime).TotalSeconds);
    }
    
    public static DateTime FromUnixTimeInSeconds(long unixTimeInSeconds)
    {
        try
        {
            // AddSeconds throws when the result falls outside the DateTime range; the error is
            // logged and the current UTC time is returned instead.
            return minTime.AddSeconds(unixTimeInSeconds);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return DateTime.UtcNow;
    }
}
