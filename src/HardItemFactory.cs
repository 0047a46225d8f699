/*
 * Creates a fresh, unpooled instance of the prefab mapped to an item id and returns its
 * HardItemController.
 */
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

public class HardItemFactory : Singleton<HardItemFactory>
{
    [SerializeField]
    IntGameObjectDictionary itemPrefabs;

    public HardItemController GetItem(int iid)
    {
        var item = Instantiate(itemPrefabs[iid]);
        return item.GetComponent<HardItemController>();
    }
}
