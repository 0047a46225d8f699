/*
 * Provides a static key-to-text table holding English titles and descriptions for three episodes,
 * keyed as Episode<id>_title and Episode<id>_desc. Init must run before GetText, because GetText
 * calls TryGetValue on a table that is null until Init builds it. Running Init again builds a new
 * table, so the Add calls never meet a duplicate key.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationText
{
    private static Dictionary<string, string> dicText;

    public static void Init()
    {
        Debug.Log("다국어 처리 할 때까지만 사용 ");
        dicText = new Dictionary<string, string>();
        dicText.Add("Episode10011_title", "Rebuild Hometown");
        dicText.Add("Episode10011_desc",  "Hometown of Coco and her children used to be full of liveliness with lots of beautiful flowers and lovely houses before it was burned down by accident. Using limited resources, help them rebuild their wonderful hometown they have been missing.");
        dicText.Add("Episode10012_title", "Revitalize Theme Park");
        dicText.Add("Episode10012_desc",  "Coco’s children love to go to them parks. However, after their hometown was burnt, visitors stopped coming and the theme park have shut down. Work with Coco and her children to put back the rides and add new decorations to make it the best theme park. Visitors will come back and it will never be shut down again!");
        dicText.Add("Episode10013_title", "Holiday Beach Home");
        dicText.Add("Episode10013_desc",  "Coco’s family loves to visit the nearby beach for holiday. At the moment, it looks very empty. Decorate the beach with them and help them fulfill their dream of having a holiday beach home. They are very thrilled about it!");
    }

    public static string GetText(string textKey)
    {
        // Falls back to the key itself, so a missing entry shows up as its raw key instead of
        // failing.
        if(dicText.TryGetValue(textKey, out string value))
        {
            return value;
        }
        else
        {
            return textKey;
        }
    }
}
