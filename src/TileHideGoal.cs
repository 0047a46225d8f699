/*
 * A goal tile covering ColRange × RowRange slots. It registers itself with each slot in that area,
 * and calls Collecting once none of them has a cover left.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileHideGoal : Tile {
    protected List<TileSlot> _connectedAllSlots = new List<TileSlot>();
    public int ColRange = 1;
    public int RowRange = 1;

    protected virtual void Collecting() {}

    private void PlayCollectingAnimation() {}

    public virtual void ReplacePos() {}
    
    public override void OnAttchedTile(TileSlot slot) {
        
        this.col = slot.col;
        this.row = slot.row;

        var map = Singleton<MapDataManager>.Instance;

        // Area grows right and down from the anchor; anchor (2,5) with ranges 2 and 3 covers
        // columns 2–3 and rows 5, 4, 3.
        int right = this.col + ColRange;
        int bottom = this.row - RowRange;

        for (int col = this.col; col < right; col++) {
            for (int row = this.row; row > bottom; row--) {
                var rangeSlot = map.getTileSlot(col, row);
                if (rangeSlot != null) {
                    // Adding with AddUnique means a repeated attach does not list a slot twice.
                    CollectionUtil.AddUnique<TileSlot>(_connectedAllSlots, rangeSlot);
                    rangeSlot.ConnectTileModeGoalTle(this);
                }
            }
        }
        
    }

  public void CheckAllCoverBroken()
  {
    foreach(var slot in _connectedAllSlots) {
      var cover = slot.GetConnectedTileCover();
      if(cover != null)
      {
        return;
      }
    }
    Collecting();
  }
}
