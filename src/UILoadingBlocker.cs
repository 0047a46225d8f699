/*
 * Shows a blocking object and disables the back button while a wait is in progress; Close undoes
 * both.
 */
using UnityEngine;

public class UILoadingBlocker : Singleton<UILoadingBlocker>
{
    public GameObject goBlocker;

    public void ShowLoadingBlocker()
    {
        goBlocker.SetActive(true);
        BackButtonHandler.Instance.BlockBackButton(true);

    }

    public void CloseLoadingBlocker()
    {
        goBlocker.SetActive(false);
        BackButtonHandler.Instance.BlockBackButton(false);
    }
}
