/*
 * Tracks per-episode progress and which episode is current, saved as a cache file through
 * DataContainerBase. Each EpisodeProgressInfo holds an episode code, whether its prologue and
 * epilogue played, and one stored value per decoration slot. A negative value means no pick, and a
 * picked item index i is stored as i + 1. The container finds entries by code through a dictionary
 * built on first use, moves the current code forward, and reports slot picks and cutscene plays to
 * the server. It also pushes saved picks into the EpisodeData asset given to
 * SetCurrentEpisodeData.
 */
using System.Collections.Generic;
using NorlaNex;
using UnityEngine;

[System.Serializable]
public class EpisodeProgressInfo
{
    public int episodeCode;

    /// <summary>
    /// Code 10023 splits into episode 2, from 1002 % 1000, and sub number 3.
    /// </summary>
    public int episodeNo => (episodeCode / 10) % 1000;
    public int episodeSubNo => episodeCode % 10;

    public string episodeTitleKey
    {
        get
        {
            return string.Format("Episode{0}_title", episodeCode);
        }
    }

    public string episodeDescKey
    {
        get
        {
            return string.Format("Episode{0}_desc", episodeCode);
        }
    }

    [SerializeField]
    bool isProloguePlayed;
    [SerializeField]
    bool isEpiloguePlayed;

    [SerializeField]
    List<int> selectedSlotItems;

    public void SetAsPlayedEpilogueCutscene()
    {
        isEpiloguePlayed = true;
    }

    public void SetAsPlayedPrologueCutscene()
    {
        isProloguePlayed = true;
    }

    public List<int> GetSlotItemList()
    {
        return selectedSlotItems;
    }

    public EpisodeProgressInfo(int nSlotCount)
    {
        // Holds one entry, -1, for each slot.
        selectedSlotItems = new List<int>(System.Linq.Enumerable.Repeat(-1, nSlotCount));
    }

    public void UpdateSlotItem(int nSlotNo, int idx)
    {
        selectedSlotItems[nSlotNo] = idx + 1;
    }

    public bool IsClear()
    {
        int remainSlot = 0;
        for (int i = 0; i < selectedSlotItems.Count; i++)
        {
            // Counts slots still negative, so the episode is clear only when every slot has a
            // pick; an empty list counts as clear.
            if (selectedSlotItems[i] < 0)
                --remainSlot;
        }

        return remainSlot == 0;
    }

    public bool IsAbleToEnter()
    {
        // Reads lastEpisodeCode from the container DataManager holds, so that container must be
        // loaded; codes up to it are open.
        return episodeCode <= DataManager.EpisodeProgress.lastEpisodeCode;
    }

    public bool PlayPrologueCutscene()
    {
        if (isProloguePlayed)
        {
            return false;
        }

        // The prologue plays only once, and only before any slot has a pick.
        for (int i = 0; i < selectedSlotItems.Count; i++)
        {
            if (selectedSlotItems[i] >= 0)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsAbleToPlayEpilogueCutscene()
    {
        if (isEpiloguePlayed)
        {
            return false;
        }
        return IsClear();
    }
}

[System.Serializable]
public class EpisodeProgressContainer : DataContainerBase
{
    public int currentEpisodeCode;

    public int currentEpisodeNo => currentEpisodeCode / 10 % 1000;
    public int currentEpisodeSubNo => currentEpisodeCode % 10;

    public int lastEpisodeCode;

    [System.NonSerialized]
    public int finalEpisodeCode;

    public List<EpisodeProgressInfo> episodeProgressInfo;

    [System.NonSerialized]
    Dictionary<int, EpisodeProgressInfo> _dicEpisodeProgressInfo;

    Dictionary<int, EpisodeProgressInfo> dicEpisodeProgressInfo
    {
        get
        {
            // Built once from the list; entries added to episodeProgressInfo later are not
            // indexed, and two entries with one code make Add throw.
            if (_dicEpisodeProgressInfo == null)
            {
                _dicEpisodeProgressInfo = new Dictionary<int, EpisodeProgressInfo>();
                for (int i = 0; i < episodeProgressInfo.Count; i++)
                {
                    _dicEpisodeProgressInfo.Add(episodeProgressInfo[i].episodeCode, episodeProgressInfo[i]);
                }
            }
            return _dicEpisodeProgressInfo;
        }
    }

    public EpisodeProgressInfo CurrentEpisodeProgressInfo
    {
        get
        {
            // Throws KeyNotFoundException when no entry has the current code.
            return dicEpisodeProgressInfo[currentEpisodeCode];
        }
    }

    /// <summary>
    /// Tries the next sub number (+1) before the next episode's first sub. From 10023 it moves to
    /// 10024 if that exists, else 10031. lastEpisodeCode follows it, which widens IsAbleToEnter.
    /// </summary>
    public bool MoveToNextEpisode()
    {
        // finalEpisodeCode is not written to the cache file.
        if (finalEpisodeCode == currentEpisodeCode)
        {
            myLog.LogError($"이미 마지막 에피소드입니다. 더이상 없음. : {currentEpisodeCode}");
            return false;
        }

        if (dicEpisodeProgressInfo.ContainsKey(currentEpisodeCode + 1))
        {
            currentEpisodeCode += 1;
        }
        else if (dicEpisodeProgressInfo.ContainsKey(GlobalFunctions.GetEpisodeCode(currentEpisodeNo + 1, 1)))
        {
            currentEpisodeCode = GlobalFunctions.GetEpisodeCode(currentEpisodeNo + 1, 1);
        }
        else
        {
            Debug.LogError("다음 에피소드가 없다.");
            return false;
        }

        lastEpisodeCode = currentEpisodeCode;

        myLog.LogError("에피소드 상태 서버에 전송해야 한다 ");

        return true;
    }

    public EpisodeProgressContainer() : base(false, "cacheEpisodeProgress.dat") { }

    public bool PlayPrologueCutscene()
    {
        return CurrentEpisodeProgressInfo.PlayPrologueCutscene();
    }

    public bool IsAbleToPlayEpilogueCutscene()
    {
        return CurrentEpisodeProgressInfo.IsAbleToPlayEpilogueCutscene();
    }

    public void SetAsPlayedEpilogueCutscene()
    {
        CurrentEpisodeProgressInfo.SetAsPlayedEpilogueCutscene();
        // The third argument is 1 for the epilogue and 0 for the prologue; the callback ignores
        // the result, so the local flag stays set even if the send fails.
        NetworkMessageFunctions.Net_EpisodeStartEnd(currentEpisodeNo, currentEpisodeSubNo, 1, (bool result) => { });
    }

    public void SetAsPlayedPrologueCutscene()
    {
        CurrentEpisodeProgressInfo.SetAsPlayedPrologueCutscene();
        NetworkMessageFunctions.Net_EpisodeStartEnd(currentEpisodeNo, currentEpisodeSubNo, 0, (bool result) => { });
    }

    public int GetCurrentEpisodeIndex()
    {
       // FindIndex gives -1 when the current code has no entry.
       int idx = episodeProgressInfo.FindIndex((EpisodeProgressInfo data) => data.episodeCode == currentEpisodeCode);
        Debug.Log("current episode idx is : " + idx);
        return idx;
    }

    public void SetCurrentEpisodeData(ref EpisodeData episodeData)
    {
        currentEpisodeData = episodeData;

        // The code must be set before CurrentEpisodeProgressInfo is read below, since that
        // property looks entries up by it.
        currentEpisodeCode = GlobalFunctions.GetEpisodeCode(currentEpisodeData.episodeNo, currentEpisodeData.episodeSubNo);

        if(currentEpisodeNo <= 0)
        {
            Debug.LogError("Episode no error : " + currentEpisodeCode);
        }

        // Loads this episode's saved picks into the asset's slots.
        episodeData.UpdateProgressData(CurrentEpisodeProgressInfo.GetSlotItemList());
    }

    [System.NonSerialized]
    EpisodeData currentEpisodeData;

    public void SetCurrentEpisodeSlotItem(int slotIdx, int nIdx, int price) {
        NetworkMessageFunctions.Net_SelectEpisodeSlot(
            currentEpisodeNo,
            currentEpisodeSubNo,
            slotIdx,
            nIdx,
            price,
            (bool result, int serverCoin) =>
            {
                // Local progress and the asset change only after the server accepts the pick; on
                // failure nothing changes here.
                if (!result)
                {
                    return;
                }

                CurrentEpisodeProgressInfo.UpdateSlotItem(slotIdx, nIdx);

                // currentEpisodeData is set only by SetCurrentEpisodeData; without it only the
                // saved progress is updated.
                if (currentEpisodeData != null)
                {
                    currentEpisodeData.UpdateProgressSlotData(slotIdx, nIdx);
                }
            }
        );
    }
}
