/*
 * Asset describing one block kind: its code and goal code, rendering layer and order, prefab,
 * atlas, break effects keyed by string, and flags for dropping, matching, swapping and boomerang
 * targeting; BlockSpecDB looks these up by code.
 */
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.U2D;

[CreateAssetMenuAttribute(menuName = "Model/createModel/BlockSpec")]
public class BlockSpec : ScriptableObject
{   
    public string code;
    public string goal_code;
    public string default_layer_name;
    public int default_order_in_layer;
    public GameObject prefab;
    public SpriteAtlas blockAtlas;
    public bool IsDropEnable;
    public bool ISBringDownBlock;
    public bool ISWindPressure1;
    public int[] AttackEnableHardItemList = new int[4];
    public StringGameObjectDictionary dicBreaakEffect;
    public bool ISMatchingBlock = true;
    public bool CanBoomerangTarget = true;
    public bool CanSwap = true;
}
