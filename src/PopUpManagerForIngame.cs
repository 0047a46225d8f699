/// <summary>
/// 인게임에서 팝업이 필요할 때 사용하는, 팝업매니져 클래스입니다.
/// </summary>


using System;
using System.Collections.Generic;
using UnityEngine;


public class PopUpManagerForIngame : Singleton<PopUpManagerForIngame>
{
    /// <summary>
    /// Filled in the Inspector.
    /// </summary>
    [SerializeField] List<PopUpForIngame> _popUpList = new List<PopUpForIngame>();
    /// <summary>
    /// Open pop-ups; isPopUp reports true whenever this list holds at least one entry and false
    /// when it is empty.
    /// </summary>
    private List<PopUpForIngame> _activePopUps = new List<PopUpForIngame>();
    public Dictionary<Type, PopUpForIngame> dicPopUps = new Dictionary<Type, PopUpForIngame>();

    void Awake()
    {
        foreach (var popup in _popUpList)
        {
        }
    }

    public bool isPopUp()
    {
        if (_activePopUps.Count > 0)
        {
            return true;
        }

        return false;
    }
}
