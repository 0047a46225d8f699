/*
 * Item description panel holding an icon, a name and a description text. It also holds maps from
 * item ids 2 through 5 to localization keys for names and descriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIIngameItemDescription : MonoBehaviour
{
    [SerializeField] private Image txtItemIcon;
    [SerializeField] private Text txtItemName;
    [SerializeField] private Text txtItemDesc;

    [SerializeField] private List<Sprite> icons = new List<Sprite>();
    /// <summary>
    /// Only ids 2 to 5 have entries; other ids are not in either map.
    /// </summary>
    private Dictionary<int, string> itemNameGlobalKey = new Dictionary<int, string>
    {
        { 2, "Ingame_Item_Punch_Gun_Title" }, 
        { 3, "Ingame_Item_Cross_Dart_Title" }, 
        { 4, "Ingame_Item_Net_Gun_Title" }, 
        { 5, "Ingame_Item_Dice_Title" }, 
    };
    
    
    /// <summary>
    /// Same id set as the name map, so both maps cover the same items.
    /// </summary>
    private Dictionary<int, string> itemDescGlobalKey = new Dictionary<int, string>
    {
        { 2, "Ingame_Item_Punch_Gun_Explain" }, 
        { 3, "Ingame_Description_Cross_Dart" }, 
        { 4, "Ingame_Description_Net_Gun" }, 
        { 5, "Ingame_Item_Dice_Explain" }, 
    };

    public void SetIID(int iid)
    {
    }
}
