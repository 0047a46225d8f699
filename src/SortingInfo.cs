using UnityEngine;


/// <summary>
/// This holds a sorting layer and order. The constructor leaves every field at its default value.
/// </summary>
public class SortingInfo
{
    bool isInherited;
  
    /// <summary>
    /// 소팅 레이어
    /// </summary>
    int     sortingLayerID;

    /// <summary>
    /// 층에 따른 순서
    /// </summary>
    int     orderInLayer;

    public SortingInfo ()
    {

    }
}
