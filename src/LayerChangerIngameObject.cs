/*
 * Raises the sorting layer of the objects attached to one slot. LayerChange records the slot and
 * moves only its block. The other Change methods read that recorded slot, so LayerChange must run
 * first or `_targetSlot` is null. Each method remembers the object it changed in a target field.
 */
using UnityEngine;

public class LayerChangerIngameObject : MonoBehaviour
{
    Block targetBlock;
    int blockOrgOrder;
    string blockOrgLayer = string.Empty;


    BlockCover targetBlockCover;
    int blockCoverOrgOrder;
    string blockCoverOrgLayer = string.Empty;

    Tile targetTile;
    int tileOrgOrder;
    string tileOrgLayer = string.Empty;

    Tile targetTileCover;
    int targetTileCoverOrgOrder;
    string targetTileCoverOrgLayer = string.Empty;

    TileSlot _targetSlot;


    string _targetLayer;
    int _targetOrder;

    public void LayerChange(TileSlot target, string layerName, int order)
    {
        if (GameObjectUtil.ISNotNull(target))
        {
            this._targetSlot = target;
            ChangeBlockLayer(layerName, order);
        }
    }

    public void ChangeTileLayer(string layerName, int order)
    {
        // The null check covers only the returned tile; the slot itself is assumed to be set.
        var connectedObj = _targetSlot.GetConnectedTile();
        if (GameObjectUtil.ISNotNull(connectedObj))
        {
            targetTile = connectedObj;
            connectedObj.ChangeLayer(layerName, order);
        }
    }

    public void ChangeTileCoverLayer(string layerName, int order)
    {
        var connectedObj = _targetSlot.GetConnectedTileCover();
        if (GameObjectUtil.ISNotNull(connectedObj))
        {
            targetTileCover = connectedObj;
            connectedObj.ChangeLayer(layerName, order);
        }
    }

    public void ChangeBlockLayer(string layerName, int order)
    {
        var block = _targetSlot.getBlock();
        if (GameObjectUtil.ISNotNull(block))
        {
            targetBlock = block;
            block.ChangeLayer(layerName, order);
        }
    }

    public void ChangeBlockCoverLayer(string layerName, int order)
    {
        // The block cover is reached through the block, so an empty slot changes no cover even if
        // one exists elsewhere.
        var block = _targetSlot.getBlock();
        if (GameObjectUtil.ISNotNull(block))
        {
            var blockCover = block.GetBlockCover();
            if (GameObjectUtil.ISNotNull(blockCover))
            {
                targetBlockCover = blockCover;
                blockCover.ChangeLayer(layerName, order);
            }
        }
    }

}
