using NorlaNex;
using UnityEngine;

public class InitScene : MonoBehaviour
{
	//========================================================
	private TLog myLog;
	private void Awake()
	{
		myLog = new TLog("Init", true);
		// 스크린 슬립 타임을 안주면 오래 지나면 작동되지 않는 현상 발생
		Screen.sleepTimeout = -1;
		Application.targetFrameRate = 60;
		// Reads targetFrameRate, so it must stay after the assignment above.
		AntiCheat.ChangeNewKey(Application.targetFrameRate);
		// Data and localization are initialised here, before Start switches to the login scene.
		Singleton<DataManager>.Instance.Init();
        LocalizationText.Init();
    }

    private void Start()
	{
		SceneController.SwitchScene(EnumSceneNames._1_Login);
	}
}
