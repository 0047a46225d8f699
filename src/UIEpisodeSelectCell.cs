/*
 * Drives one cell of the episode cover flow. SetData fills the title, description, image and the
 * clear and lock marks from an EpisodeProgressInfo. CurrentFocused raises the cell's canvas above
 * its neighbours and shows the enabled enter button only when the focused episode can be entered.
 * OnClick raises OnClickEvent with a confirmation only when the cell is focused and settled at the
 * centre. Other clicks raise it with an unconfirmed parameter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using CoverFlow;
using UniRx;
using NorlaNex;
using NorlaNex.Pooling;

/// <summary>
/// Event payload for cell clicks. The episode numbers are filled in only when IsConfirmation is
/// true.
/// </summary>
public class CellClickParam : EventArgs
{
    public bool IsConfirmation;
    public int episodeID;
    public int episodeSubID;
}

public class UIEpisodeSelectCell : UICoverflowCellBase
{
    [SerializeField]
    Text textTitle;
    [SerializeField]
    Text textDesc;
    int defaultSortingOrder;
    void Awake()
    {
        // Remembers the inspector-assigned sorting order so that CurrentFocused can return to it
        // after lifting the cell by one.
        defaultSortingOrder = myCanvas.sortingOrder;
    }

    [SerializeField]
    Canvas myCanvas = null;
    [SerializeField]
    Image episodeImage = null;
    [SerializeField]
    SpriteAtlas bgAtlas = null;
    [SerializeField]
    GameObject completeObj = null;
    [SerializeField]
    GameObject lockObj = null;
    [SerializeField]
    GameObject buttonEnterEnabled = null;
    [SerializeField]
    GameObject buttonEnterDisabled = null;

    public override string CellName
    {
        get { return "UGUICell"; }
    }

    public void OnSelectCell()
    {
        if (OnClickEvent != null)
        {
            // The payload is sent with default values, so IsConfirmation is false.
            CellClickParam param = new CellClickParam();
            OnClickEvent(this, param);

            Debug.Log("select : " + Index);
        }
    }

    bool AmIFocused = false;
    public override void OnClick()
    {
        if (OnClickEvent != null)
        {
            CellClickParam param = new CellClickParam();
            // The cell counts as settled when the flow offset is under 0.01, so a click while the
            // carousel is still moving only raises an unconfirmed event.
            if (AmIFocused && System.Math.Abs(FlowIndexOffset) < 0.01f)
            {
                EpisodeProgressInfo episodeInfo = (EpisodeProgressInfo)Data;
                // For an episode coded beyond the last reached one, the click is swallowed
                // entirely and no event is raised.
                if (DataManager.EpisodeProgress.lastEpisodeCode < episodeInfo.episodeCode)
                {
                    return;
                }

                param.IsConfirmation = true;
                param.episodeID = episodeInfo.episodeNo;
                param.episodeSubID = episodeInfo.episodeSubNo;
                Debug.LogFormat("포커싱된 상태에서 선택 완료됨. : {0}, {1}", FlowIndexOffset, Snap);
            }       
            Debug.Log("click : " + Index);
            OnClickEvent(this, param);
        }
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        // If the data is not an EpisodeProgressInfo, the visuals keep whatever they last showed.
        if ((Data as EpisodeProgressInfo) == null)
        {
            return;
        }
        // For example, episodeNo 2 and episodeSubNo 1 look up the sprite "Img_episode_2-1".
        episodeImage.sprite = bgAtlas.GetSprite(string.Format("Img_episode_{0}-{1}", ((EpisodeProgressInfo)Data).episodeNo, ((EpisodeProgressInfo)Data).episodeSubNo));
        textDesc.text = LocalizationText.GetText(((EpisodeProgressInfo)Data).episodeDescKey);
        textTitle.text = LocalizationText.GetText(((EpisodeProgressInfo)Data).episodeTitleKey);
        completeObj.SetActive(((EpisodeProgressInfo)Data).IsClear());
        lockObj.SetActive(false == ((EpisodeProgressInfo)Data).IsAbleToEnter());
    }

    public override void CurrentFocused(bool isFocused)
    {
        Debug.Log("focused : " + isFocused.ToString());
        AmIFocused = isFocused;
        // Data is cast directly here, so the cell must have received EpisodeProgressInfo data
        // before focus changes.
        if (isFocused && ((EpisodeProgressInfo)Data).IsAbleToEnter())
        {
            myCanvas.sortingOrder = defaultSortingOrder + 1;
            buttonEnterEnabled.SetActive(true);
            buttonEnterDisabled.SetActive(false);
        }
        else
        {
            myCanvas.sortingOrder = defaultSortingOrder;
            buttonEnterEnabled.SetActive(false);
            buttonEnterDisabled.SetActive(true);
        }
    }
}
