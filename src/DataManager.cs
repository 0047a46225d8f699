/*
 * Loads, holds and saves the game's four data containers and exposes them through static
 * properties on the singleton. InitAllData reads each container from its cache file, preferring
 * the copy in persistent storage over the one shipped in streaming assets, and sets one bit of a
 * ready flag per container as it arrives. Losing focus or quitting writes every loaded container
 * back and reschedules local notifications, while regaining focus recomputes lives. Server results
 * may then replace the user and episode containers. Init must run first, since the new-user branch
 * and SetEpisodeDataFromServer log through myLog.
 */
using System.IO;
using System.Text;
using UnityEngine;
using NorlaNex;
using System;

public class DataManager : Singleton<DataManager>
{
    public static UserInfoContainer UserInfo
    {
        get { return Instance.userInfoContainer; }
    }

    public static GameLevelDataContainer LevelData
    {
        get { return Instance.gameLevelData; }
    }

    public static GameInfoContainer GameInfo
    {
        get { return Instance.gameInfo; }
    }

    public static EpisodeProgressContainer EpisodeProgress
    {
        get { return Instance.episodeProgress; }
    }

    public static UserStatisticInfo StatisticInfo
    {
        // Reads through the user container, so it fails while user info is not loaded yet.
        get { return Instance.userInfoContainer.statisticInfo; }
    }

    UserInfoContainer userInfoContainer;

    GameLevelDataContainer gameLevelData;

    GameInfoContainer gameInfo;

    EpisodeProgressContainer episodeProgress;

    private DataManagerReadyFlag isDataReady;

    private TLog myLog;

    public static string GetCAUID()
    {
        // Returns an empty string before user info is loaded rather than failing.
        if (UserInfo == null)
        {
            return "";
        }
        return UserInfo.GetCAUID();
    }

    public bool IsReady()
    {
        // Ready is 15, all four bits, so this is true only after every load callback has run; with
        // only UserInfo and GameInfo set the flag is 5.
        return isDataReady == DataManagerReadyFlag.Ready;
    }

    private void Ready(DataManagerReadyFlag flag)
    {
        // OR lets the flags build up in any order, and setting a flag twice changes nothing.
        isDataReady = isDataReady | flag;
    }

    public void Init()
    {
        myLog = new TLog("DataManager", true);
    }

    public void InitAllData()
    {
        LoadDataFromCache<GameLevelDataContainer>(DefineValues.LevelDataCompression, DefineValues.DEF_LevelDataCacheFileName, (ret) =>
        {
            gameLevelData = ret;

            Ready(DataManagerReadyFlag.GameLevelData);
        });

        LoadDataFromCache<UserInfoContainer>(DefineValues.UserInfoCompression, DefineValues.DEF_UserInfoCacheFileName, (ret) =>
        {
            userInfoContainer = ret;

            // A new user's first run stamps the registration time in Unix seconds.
            if (userInfoContainer.is_new)
            {
                userInfoContainer.regDate = DateTime.UtcNow.ToUnixTime();
                myLog.LogError("첫 실행 유저");
            }

            // Cleared in memory so the next save records this user as existing.
            userInfoContainer.is_new = false;
            Ready(DataManagerReadyFlag.UserInfo);
        });

        LoadDataFromCache<GameInfoContainer>(DefineValues.GameInfoCompression, DefineValues.DEF_GameInfoCacheFileName, (ret) =>
        {
            gameInfo = ret;

            Ready(DataManagerReadyFlag.GameInfo);
        });

        LoadDataFromCache<EpisodeProgressContainer>(DefineValues.EpisodeProgressCompression, DefineValues.DEF_EpisodeProgressCacheFileName, (ret) =>
         {
             episodeProgress = ret;

             Ready(DataManagerReadyFlag.EpisodeProgress);
         });
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus == false)
        {
            SaveAllDataToFile();
        }
        else
        {
            if (userInfoContainer != null)
            {
                userInfoContainer.lifeData.UpdateLifeInfo();
            }
        }
    }

    protected override void OnApplicationQuit()
    {
        SaveAllDataToFile();

        base.OnApplicationQuit();
    }

    private void SaveAllDataToFile()
    {
        // Nothing is written from no scene or from the login scene.
        if (SceneController.ThisSceneName == EnumSceneNames.None) return;
        if (SceneController.ThisSceneName == EnumSceneNames._1_Login) return;

        if (userInfoContainer != null)
        {
            // Lives are brought up to date before user data is written so the saved count and
            // timer match the save time.
            userInfoContainer.lifeData.UpdateLifeInfo();
            userInfoContainer.SaveDataToTextFile();
        }

        if (gameLevelData != null)
        {
            gameLevelData.SaveDataToTextFile();
        }

        if (gameInfo != null)
        {
            gameInfo.SaveDataToTextFile();
        }

        if (episodeProgress != null)
        {
            episodeProgress.SaveDataToTextFile();
        }
        LocalPushNotification.SetAllNotifications();
    }

    private void LoadDataFromCache<T>(bool isCompressed, string fileName, Action<T> callback)
    {
        string pathToPersistentData = Path.Combine(Application.persistentDataPath, fileName);

        string pathToLoad = string.Empty;

        // A file in persistent storage takes priority over the copy shipped with the build.
        if (File.Exists(pathToPersistentData) == true)
        {
            pathToLoad = pathToPersistentData;
        }
        else
        {
            pathToLoad = Path.Combine(Application.streamingAssetsPath, fileName);
        }

        // Compressed files are decoded at once and the callback runs before this method returns;
        // plain files go through ZipUtil's download call, and the callback runs whenever that call
        // hands back the text.
        if (isCompressed)
        {
            byte[] ret = ZipUtil.DecompressBytesFromFile(pathToLoad);
            T DataRet = JsonUtility.FromJson<T>(Encoding.UTF8.GetString(ret));

            callback(DataRet);
        }
        else
        {
            ZipUtil.Instance.DownloadDataFromPath(pathToLoad, (data) =>
            {
                T ret = JsonUtility.FromJson<T>(data);
                callback(ret);
            });
        }
    }

    public void SetUserDataFromServer(UserInfoContainer userData)
    {
        // A null server result keeps the user data loaded from the cache.
        if (userData == null)
        {
            return;
        }
        userInfoContainer = userData;
    }

    public void SetEpisodeDataFromServer(EpisodeProgressContainer episodeData)
    {
        if (episodeData == null)
        {
            myLog.LogError("Failed to get EpisodeProgressContainer from the server, set with the cached file data");
            return;
        }
        episodeProgress = episodeData;
    }

    public int HoursSinceRegistered()
    {
        // Integer division drops partial hours: 7199 seconds since regDate gives 1.
        return (int)((DateTime.UtcNow.ToUnixTime() - userInfoContainer.regDate) / 3600);
    }

    [Flags]
    public enum DataManagerReadyFlag
    {
        None = 0,
        UserInfo = 1 << 0,
        GameLevelData = 1 << 1,
        GameInfo = 1 << 2,
        EpisodeProgress = 1 << 3,
        /// <summary>
        /// (1 &lt;&lt; 4) - 1 is 15, the four flags above combined.
        /// </summary>
        Ready = (1 << 4) -1
    }
}
