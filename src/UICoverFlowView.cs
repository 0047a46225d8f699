/*
 * Forwards confirmed cell clicks in the cover-flow view to the handler given by RegClickEvent, as
 * an episode id and sub id. RegClickEvent must run first, because a confirmed click invokes the
 * handler without a null check.
 */
using CoverFlow;
using System;
using UnityEngine;

public class UICoverFlowView : UICollectionView
{
    private Action<int, int> onSwitchEpisode;

    public void RegClickEvent(Action<int, int> onSwitchEpisode)
    {
        this.onSwitchEpisode = onSwitchEpisode;
    }

    //셀이 클릭되었을 때
    protected override void OnCellClickEvent(object sender, EventArgs e)
    {
        base.OnCellClickEvent(sender, e);

        // The cast throws if e is not a CellClickParam.
        var param = (CellClickParam)e;

        if (param.IsConfirmation == true)
        {
            onSwitchEpisode(param.episodeID, param.episodeSubID);
        }
    }
}
