/*
 * Editor slot component holding its id, type and an atlas for looking up slot icons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class EpisoderEditorSlot : MonoBehaviour
{
    public int slotID;
    public byte slotType;
    public SpriteAtlas slotAtlas;

    public Image slotImage;

    /// <summary>
    /// Slot 3 gives the sprite SlotIcon_3; the sprite is returned, not assigned to slotImage.
    /// </summary>
    public Sprite SetSlotAtlas(byte slot)
    {
        return slotAtlas.GetSprite(string.Format("SlotIcon_{0}", slot));
    }

    public void OnClickButton()
    {
        Debug.Log("click button");
    }
}
