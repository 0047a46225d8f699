/*
 * Base for board tiles. It holds the grid position, spec data, sprite atlas, connected slot and
 * icon renderer, and offers virtual hooks for pooling, attaching, damage and the original code.
 * SetData stores the spec and atlas and then sets the icon, so SetIcon and code need SetData to
 * have run first.
 */
using UnityEngine;
using UnityEngine.U2D;

public class Tile : EventDispatcher
{
    public int col;
    public int row;

    protected BlockSpec _specData;
    protected SpriteAtlas _atlas;
    protected TileSlot _connectedSlot;
    protected SpriteRenderer _icon;

    public string prevLayerName;
    public int prevOrderInLayer;
    public string originalCode;

    private void Awake()
    {
        _icon = GetComponent<SpriteRenderer>();
    }

    public virtual void OnFromPool()
    {

    }

    public virtual void OnAttchedTile(TileSlot tile)
    {

    }
    
    public virtual void SetOriginalCode(string code)
    {
        originalCode = code;
    }

    public void HideIcon()
    {
        if(GameObjectUtil.ISNotNull(_icon))
        {
            _icon.enabled = false;
        }
    }

    public void ShowIcon()
    {
        if(GameObjectUtil.ISNotNull(_icon))
        {
            _icon.enabled = true;
        }
    }

    public TileSlot GetConnectedSlot()
    {
        return _connectedSlot;
    }

    /// <summary>
    /// Also copies the slot's column and row, so the tile's position follows the slot it is
    /// attached to.
    /// </summary>
    public void ConnecTileSlot(TileSlot slot)
    {
        _connectedSlot = slot;
        this.col = slot.col;
        this.row = slot.row;
    }

    public void DisConnectedSlot()
    {
        // Only the slot reference is cleared; col and row keep their last values.
        _connectedSlot = null;
    }

    public string code
    {
        get
        {
            return _specData.code;
        }
    }
    
    public virtual void SetData(BlockSpec specData)
    {
        _specData = specData;
        _atlas = _specData.blockAtlas;
        SetIcon(specData.code);
    }

    public void ChangeLayer(string layerName, int order)
    {
        // _icon and this lookup both get the same SpriteRenderer. The previous layer and order are
        // saved before being overwritten.
        var sr = GetComponent<SpriteRenderer>();
        if(sr != null)
        {
            prevLayerName = _icon.sortingLayerName;
            prevOrderInLayer = _icon.sortingOrder;
            sr.sortingLayerName = layerName;
            sr.sortingOrder = order;
        }
    }

    public void ChangePrevLayer()
    {
        // Restores the spec's default layer and order, not the saved prevLayerName and
        // prevOrderInLayer.
        ChangeLayer(_specData.default_layer_name, _specData.default_order_in_layer);
    }

    public virtual void SetIcon(string iconName)
    {
        _icon.sprite = _atlas.GetSprite(iconName);
    }
    public virtual void OnDamage(Block block)
    {
        
    }

    public virtual void OnReturnToPool()
    {
    }
}
