/*
 * In-game options popup with sound-effect and music toggles and exit and resume buttons. Each
 * toggle shows the matching on or off button, sets the audio category volume to 100 or 0 and
 * writes the choice back to the saved game options. On enable it re-applies the saved options.
 */
using UnityEngine;
using NorlaNex.Popup;

public class PopUpOptionIngame : PopUpForIngame
{
    [SerializeField] private GameObject btnSFXOn;
    [SerializeField] private GameObject btnSFXOff;
    [SerializeField] private GameObject btnBGMOn;
    [SerializeField] private GameObject btnBGMOff;
    [SerializeField] private PopUpExitIngame popUpExit;

    void OnEnable()
    {
        // The saved options are applied only when game info exists; otherwise the buttons keep
        // their current state.
        if (DataManager.GameInfo != null)
        {
            ToggleSFX(DataManager.GameInfo.Option_SFX);
            ToggleBGM(DataManager.GameInfo.Option_BGM);
        }
    }

    public void ToggleSFX(bool IsOn)
    {
        btnSFXOff.gameObject.SetActive(!IsOn);
        btnSFXOn.gameObject.SetActive(IsOn);

        // Volume follows the on-button's active state, which the two lines above have just set
        // from IsOn.
        if (btnSFXOn.activeSelf)
            AudioController.SetCategoryVolume("SFX", 100.0f);
        else
            AudioController.SetCategoryVolume("SFX", 0);

        DataManager.GameInfo.Option_SFX = IsOn;
    }

    public void ToggleBGM(bool IsOn)
    {
        btnBGMOff.gameObject.SetActive(!IsOn);
        btnBGMOn.gameObject.SetActive(IsOn);

        AudioController.EnableMusic(IsOn);

        if (btnBGMOn.activeSelf)
        {
            AudioController.SetCategoryVolume("BGM", 100.0f);
            // Turning music on restarts the in-game track only if it is not already playing, so it
            // is not restarted over itself.
            if (!AudioController.IsPlaying(DefineValues.BGM_Ingame))
                AudioController.PlayMusic(DefineValues.BGM_Ingame, 1f, 0, 0);
        }
        else
        {
            AudioController.StopAll();
            AudioController.SetCategoryVolume("BGM", 0);
        }

        DataManager.GameInfo.Option_BGM = IsOn;
    }

    public void GameExit()
    {
        // Opens the quit-confirmation popup first, then closes this options popup.
        PopupManager.Instance.ShowPopup(PopupLibrary.Instance.IngameQuitPopUp, true, false, false, null, true);
        Close();
    }

    public void Resume()
    {
        Close();
    }
}
