/*
 * Describes one decoration slot of an episode and tracks which of its items is picked.
 * DecorationItemSlotInfo holds the authored data: id, category, price, priorities, item list and
 * sprite atlases. DecorationItemSlot adds a selected index kept only in memory and uses it to
 * choose what to draw. A negative selection shows the slot's default image, a picked demolition
 * slot shows nothing, and otherwise the picked item's sprite comes from the episode atlas by its
 * item id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class DecorationItemSlotInfo : ScriptableObject
{
    public int slotID;

    public string itemName;

    public byte slotCategory;  //아이템 슬롯인지 철거 슬롯인지 구분하기(아이콘 안에 0:목재 1:철거)

    public byte slotType; //아이템 슬롯인지 없음인지 구분하기

    public Vector3 iconPos;

    public int price;

    public int layerPriority;

    public int priority_1;

    public int priority_2;

    public bool hasDefaultImage;

    public List<DecorationItemDetail> itemList;

    public CutsceneDataContainer cutscene;

    public SpriteAtlas slotAtlas;

    public SpriteAtlas episodeAtlas;

    public int SlotIndex
    {
        // Uses the last two digits as a one-based position: slotID 1203 gives index 2, and an id
        // ending in 00 gives -1.
        get { return (slotID % 100) - 1; }
    }
}

[System.Serializable]
[CreateAssetMenu(menuName = "DecorationItemSlot ScriptableObject")]
public class DecorationItemSlot : DecorationItemSlotInfo
{
    [System.NonSerialized]
    private int CurrnetSelectedItemIdx = -1;

    public int GetCurrentSelectedItemIdx
    {
        get { return CurrnetSelectedItemIdx; }
    }
    public void SelectDecorationItem(int nIdx)
    {
        CurrnetSelectedItemIdx = nIdx;
    }

    public GameObject TryGetAnimationObj(int nIdx)
    {
        // Returns null when the list is empty, when the first item has no prefab, or for a
        // negative or too large index.
        if (itemList == null || itemList.Count == 0)
        {
            return null;
        }

        if (itemList[0].prefItem == null)
        {
            return null;
        }

        if (nIdx < 0)
        {
            return null;
        }

        return GetSlotDecorationAnimatopmObject(nIdx);
    }

    private GameObject GetSlotDecorationAnimatopmObject(int idx)
    {
        if (itemList.Count <= idx)
        {
            return null;
        }

        return itemList[idx].prefItem;
    }
    //외부에서 호출하는 Image 변경함수
    public Sprite GetSlotDecorationImage()
    {
        if (CurrnetSelectedItemIdx < 0)
        {
            return GetDefaultDecorationImage();
        }

        if (IsDemolitionSlot())
        {
            return null;
        }

        return GetSlotDecorationImage(CurrnetSelectedItemIdx);
    }

    private Sprite GetDefaultDecorationImage()
    {
        if (!hasDefaultImage)
        {
            return null;
        }

        // The default sprite name is built from slotID times 10, so slot 1203 uses 12030.
        return episodeAtlas.GetSprite(GlobalFunctions.GetSlotImageName(slotID * 10));
    }

    public Sprite GetSlotDecorationImage(int idx)
    {
        // Callers must pass a non-negative index; one past the end gives null.
        if (itemList.Count <= idx)
        {
            return null;
        }

        var itemInfo = itemList[idx];

        return episodeAtlas.GetSprite(GlobalFunctions.GetSlotImageName(itemInfo.itemID));
    }

    public bool ValidateData()
    {
        return true;
    }

    public bool IsDemolitionSlot()
    {
        return (slotCategory == (byte)SlotCategoryEnum.Demolition);
    }
}
