using UnityEngine;

public class OptionPopup : DefaultPopup
{
    [SerializeField]
    GameObject btnSFXOn;
    [SerializeField]
    GameObject btnSFXOff;
    [SerializeField]
    GameObject btnBGMOn;
    [SerializeField]
    GameObject btnBGMOff;
    public override void PlayPopupInAnimation()
    {
        //효과음 그룹의 온오프 버튼 세팅을 저장된 값으로
        OnToggleSFX(DataManager.GameInfo.Option_SFX);

        //배경음 그룹의 온오프 버튼 세팅을 저장된 값으로
        OnToggleBGM(DataManager.GameInfo.Option_BGM);

        base.PlayPopupInAnimation();
    }

    public void OnToggleSFX(bool IsOn)
    {
        // The On and Off buttons are kept mutually exclusive, so exactly one of each pair is
        // visible.
        btnSFXOff.gameObject.SetActive(!IsOn);
        btnSFXOn.gameObject.SetActive(IsOn);

        if (IsOn)
            AudioController.SetCategoryVolume("SFX", 100);
        else
            AudioController.SetCategoryVolume("SFX", 0);

        // The saved option is written on every toggle, including the replay of the saved value in
        // PlayPopupInAnimation.
        DataManager.GameInfo.Option_SFX = IsOn;
    }

    public void OnToggleBGM(bool IsOn)
    {
        btnBGMOff.gameObject.SetActive(!IsOn);
        btnBGMOn.gameObject.SetActive(IsOn);

        AudioController.EnableMusic(IsOn);

        if (IsOn)
        {
            //음악이 재생되고 있지 않을 때만
            //이유는 만약 로고→타이틀로 왔을 적에 BGM이 재생 중일 때 다시 처음부터 재생되기 때문임
            AudioController.SetCategoryVolume("BGM", 100);

            // Playing only when BGM_Title is not already playing keeps a running track from
            // restarting from the beginning.
            if (!AudioController.IsPlaying("BGM_Title"))
            {
                AudioController.PlayMusic("BGM_Title", 1, 0, 0);
            }
        }
        else
        {
            // The music fades out over 1 second before the category volume is set to 0.
            AudioController.StopMusic(1f);
            AudioController.SetCategoryVolume("BGM", 0);
        }

        DataManager.GameInfo.Option_BGM = IsOn;
    }

    public void OnGameExit()
    {
        Application.Quit();
    }
}
