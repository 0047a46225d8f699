/*
 * Splash floor tile whose icon reflects vertical runs of splash tiles in the same column, with row
 * + 1 as the cell above. Neighbours are found through the board's slot at each coordinate, and any
 * coordinate off the board counts as no neighbour. Because a tile's icon depends on its
 * neighbours, ReplaceIconTopDownAndMe redraws the tiles above and below as well as itself.
 */
using UnityEngine;
using UniRx;
using System;

public class TileSplash : Tile
{
    public SPLASH_LOCATION_TYPE lastLocationType;
    public override void OnAttchedTile(TileSlot slot)
    {
        AudioController.Play("pm_sfx_ob_floor_tile");
    }

    public void PlaySplashEffect(SPLASH_LOCATION_TYPE type)
    {
        this.GetComponent<TileSplashEffectControl>().Play(type, this);
    }

    public void PlaySplashEffect(TileSlot slot)
    {
        this.HideIcon();
        // The icon stays hidden for the 0.8 s that the pooled effect plays, then reappears and the
        // effect is returned.
        var effectTransform = EffectFactory.Instance.GetEffectByName("FX_Splashmode");
        GameObjectUtil.SetParentWithZeroPos(slot.transform, effectTransform.transform);

        Observable.Timer(TimeSpan.FromSeconds(0.8f)).Subscribe(
            __ =>
            {
                this.ShowIcon();
                EffectFactory.Instance.ReturnEffect(effectTransform.gameObject);
            }
        );
    }

    //폭발함으로써 발생하는 결과.
    void CheckTopSplashChange()
    {
        var top = GetSplash(this.col, this.row + 1);
        if (top is TileSplash)
        {
            var topSplash = top as TileSplash;
            // Only a lone splash above is switched to the bridge effect; other shapes keep their
            // effect.
            if (topSplash.lastLocationType == SPLASH_LOCATION_TYPE.ONLY)
            {
                topSplash.PlaySplashEffect(SPLASH_LOCATION_TYPE.BRIDGE);
            }
        }
    }

    SPLASH_LOCATION_TYPE GetLocationType()
    {
        var hasTop = IsTopSplash(this.col, this.row);
        var hasDown = IsDownSplash(this.col, this.row);
        
        // Same neighbour rules as ReplaceIcon: no neighbours gives ONLY, no tile above gives TOP,
        // no tile below gives BOTTOM, both give MID.
        if(!hasTop && !hasDown)
        {
            return SPLASH_LOCATION_TYPE.ONLY;
        }
        else if(!hasTop)
        {
            return SPLASH_LOCATION_TYPE.TOP;
        }
        else if(!hasDown)
        {
            return SPLASH_LOCATION_TYPE.BOTTOM;
        }

        return SPLASH_LOCATION_TYPE.MID;
    }
    
    //폭발함으로써 발생하는 아이콘 결과.
    public void ReplaceIconTopDownAndMe()
    {
        var top = GetSplash(this.col, this.row + 1) as TileSplash;
        var down = GetSplash(this.col, this.row - 1) as TileSplash;
        if(GameObjectUtil.ISNotNull(top))
        {
            ReplaceIcon(top);
        }
        if(GameObjectUtil.ISNotNull(down))
        {
            ReplaceIcon(down);
        }
        ReplaceIcon(this);
    }

    void ReplaceIcon(TileSplash tile)
    {
        var hasTop = IsTopSplash(tile.col, tile.row);
        var hasDown = IsDownSplash(tile.col, tile.row);
        string iconName = string.Empty;
        // For example, with a splash below but none above, hasTop is false and hasDown true, so
        // the icon is "tsp3".
        if(!hasTop && !hasDown)
        {
            iconName = "tsp";
        }
        else if(!hasTop)
        {
            iconName = "tsp3";
        }
        else if(!hasDown)
        {
            iconName = "tsp2";
        }
        else
        {
            iconName = "tsp4";
        }
        tile.SetIcon(iconName);
    }

    //위에 블록이 있는가
    public bool IsTopSplash(int tCol, int tRow)
    {
        var top = GetSplash(tCol, tRow + 1);
        // A null or non-splash tile makes the `is` test false.
        return (top is TileSplash);
    }
    //아래 블록이 있는가
    public bool IsDownSplash(int tCol, int tRow)
    {
        var down = GetSplash(tCol, tRow - 1);
        return (down is TileSplash);
    }

    Tile GetSplash(int col, int row)
    {
        // Cells off the board return null, so edge rows count as having no neighbour there.
        if(MapDataManager.IsInBoard(col, row))
        {
            return MapDataManager.Instance.getTileSlot(col, row).GetConnectedTile();
        }
        return null;
    }
}
