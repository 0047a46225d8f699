/*
 * Copies a block's icon sprite onto a serialized renderer.
 */
using UnityEngine;

public class BlockIconChanger : MonoBehaviour 
{
    [SerializeField]
    SpriteRenderer icon;

    public void SetIcon(Block block)
    {
        icon.sprite = block.GetIcon();
    }
}
