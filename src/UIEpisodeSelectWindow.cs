/*
 * Hosts the episode cover flow as a full-screen window. Init stretches it over its parent,
 * disables dragging and hides it. OpenEpisodeSelectWindow loads the episode list, wires the close
 * button and the cell click callback, centres the current episode, and hides the lobby. OnClose
 * reverses those steps.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CoverFlow;

public class UIEpisodeSelectWindow : UIObject
{
    [SerializeField]
    private UICoverFlowView coverFlow = null;

    public void Init()
    {
        // Zero minimum and one maximum anchors make the window fill its parent.
        RectTransform rect = this.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector2.zero;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.localScale = Vector3.one;

        coverFlow.dragEnabled = false;
        this.gameObject.SetActive(false);
    }

    // 윈도우 오픈. 리스트를 집어 넣고, 특정 객체를 시작으로 표시함.
    public void OpenEpisodeSelectWindow(List<EpisodeProgressInfo> episodeProgressInfo, Action<int, int> onSwitchEpisode)
    {
        CreateCells(episodeProgressInfo);

        // After CreateCells this is non-null whenever coverFlow exists, so the cells are refreshed
        // with the new list on each open.
        if (coverFlow.Data != null)
        {
            coverFlow.UpdateAllCellsData();
        }

        coverFlow.dragEnabled = true;
        this.gameObject.SetActive(true);

        RegisterCloseButtonEvent(OnClose);

        coverFlow.RegClickEvent(onSwitchEpisode);

        // Selecting after the data is set makes the carousel start on the player's current
        // episode.
        coverFlow.SelectCellIndex(DataManager.EpisodeProgress.GetCurrentEpisodeIndex());

        UILobbyMain.Instance.HideObjects();
    }

    // 일반적인 세팅.
    void CreateCells(List<EpisodeProgressInfo> episodeProgressInfo)
    {
        if (coverFlow != null)
        {
            coverFlow.Data = new List<object>(episodeProgressInfo);
        }
    }

    public void OnClose()
    {
        coverFlow.dragEnabled = false;
        this.gameObject.SetActive(false);
        
        RemoveCloseButtonEvent();

        UILobbyMain.Instance.ShowObjects();
    }
}
