/*
 * Level definitions and the container for downloaded level data. LevelInfo and its base carry one
 * level's layout strings, game mode, move count and clear conditions. GameLevelDataContainer keeps
 * LevelData by one-based gid in levelDataList, replacing entries as new data arrives and
 * remembering the last one received.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

using NorlaNex;
 
[System.Serializable]
public class LevelInfoBase
{
    public int gid;

    public int ver;

    public string block_data;

    public string tile_data;

    public string drop_rate;

    public string block_data_add;

    public string collect_data;

    public string fence_data;

    public string tile_collect;

    public int game_mode;

    public LevelClearCondition[] clear_condition;
}

[System.Serializable]
public class LevelInfo : LevelInfoBase
{
    public string random_data;

    public int moves;

    public bool is_drop;

    public override string ToString()
    {
        return string.Format("gid:{0}, ver:{1}, game_mode{2}",gid,ver,game_mode);
    }
}

[Serializable]
public class LevelClearCondition
{
    public int condition_type;
    public int contidion_value;
}

[System.Serializable]
public class GameLevelDataContainer : DataContainerBase
{
    [SerializeField]
    public List<LevelData> levelDataList;

    [NonSerialized]
    LevelData lastDownloadedLevelData;

    public GameLevelDataContainer() : base(false, "cacheLevelData.dat") { }

    /// <summary>
    /// Only logs, so level data is never written back; loading then finds whichever file already
    /// exists.
    /// </summary>
    public override void SaveDataToTextFile()
    {
        Debug.Log("Level data 를 파일로 저장하지 않는다.");
    }

    public void UpdateLevelData(LevelData newData)
    {
        lastDownloadedLevelData = newData;

        // gid is one-based, so gid 5 goes to index 4 and gid must be at least 1. A gid above the
        // list length is not stored, though it is still kept as lastDownloadedLevelData.
        if(levelDataList.Count < newData.gid)
        {
            myLog.LogError("Level data update failed! : {0}, {1}", levelDataList.Count, newData.gid);
            return;
        }
        levelDataList[newData.gid - 1] = newData;
    }

    public LevelData GetLevelData(int nGid)
    {
        if (levelDataList.Count < nGid)
        {
            myLog.LogError("Failed to get level data! : {0}, {1}", levelDataList.Count, nGid);
            // Falls back to the last level received: with 100 entries, gid 101 still returns that
            // level if it was the last one passed to UpdateLevelData.
            return lastDownloadedLevelData;
        }
        return levelDataList[nGid-1];
    }
}
