/*
 * Runs the title screen. It waits for local data and applies audio options. It then gathers four
 * readiness bits in one flags field before logging in: version checked, advertising ID loaded,
 * offline data synced and start button clicked. The start button stays hidden until the first
 * three are set. The login reply leads to the episode progress request, which loads the lobby.
 * CoWaitingForReady is the one coroutine that polls these conditions frame by frame.
 */
using NorlaNex;
using NorlaNex.Network;
using System.Collections;
using UnityEngine;

public class LoginScene : TGFMonoBehaviour
{
	[SerializeField]
	private GameObject startButton;

    private string adID;

	[System.Flags]
	public enum LoginReadyFlag
	{
		None = 0,
		Synced = 1,
		VersionChecked = 2,
        StartButtonClicked = 8,
        ADIDLoaded = 16,
        /// <summary>
        /// ReadyToLogin is 1|2|16 = 19 and MoveToLobby adds 8 for 27; both checks below use
        /// equality, so any extra bit would stop them matching.
        /// </summary>
        ReadyToLogin = ADIDLoaded | Synced | VersionChecked,
        MoveToLobby = StartButtonClicked | ReadyToLogin,
	}
	
	private LoginReadyFlag beforeLoginFlag;

	private bool IsReadyToLogin()
	{
		return beforeLoginFlag == LoginReadyFlag.ReadyToLogin;
	}

	private bool IsReadyToGoLobby()
	{
		return beforeLoginFlag == LoginReadyFlag.MoveToLobby;
	}

	private void Ready(LoginReadyFlag flag)
	{
		// OR-ing makes completion order irrelevant and repeated calls harmless.
		beforeLoginFlag |= flag;
	}
    protected override void Awake()
	{
		InitLog("LoginScene", true);
		Log("Awake");
		// Hidden so StartButtonClicked cannot be set before ReadyToLogin is reached.
		startButton.SetActive(false);
	}

	private void Start()
    {
        AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("01. Title Screen is Disaplyed");
        Log("Start");
		Singleton<DataManager>.Instance.InitAllData();
		StartCoroutine(CoWaitingForReady());
        DefineValues.CanvasScaleFactor = GetComponent<Canvas>().scaleFactor;
        Singleton<GoogleMobileAdsManager>.Instance.InitAD();
    }

	IEnumerator CoWaitingForReady()
	{
		while(true)
		{
			if (Singleton<DataManager>.Instance.IsReady() == true)
			{
				if (false == DataManager.GameInfo.Option_SFX)
				{
					AudioController.SetCategoryVolume("SFX", 0f);
				}

				if (DataManager.GameInfo.Option_BGM)
				{
					AudioController.PlayMusic("BGM_Title");
				}
				else
				{
					AudioController.SetCategoryVolume("BGM", 0f);
				}

				// Both requests are asynchronous and set their flags from callbacks while this
				// loop moves on.
				CheckVersion();

                GetADID();

                break;
			}

			yield return null;
		}

		while (true)
		{
			// Synced is set only once offline data syncing has stopped, and only then does the
			// network thread start.
			if(Singleton<NetworkClient>.Instance.IsSyncingOfflineData == false)
			{
				Log("CoWaitingForReady is finished");
				Ready(LoginReadyFlag.Synced);
				ReadyAllData();
				break;
			}

			yield return null;
		}

        Singleton<IAPManager>.Instance.Initialize();

        while (true)
        {
            // Checked before the button branch, so once all four bits are set the login starts on
            // that frame and the loop ends.
            if (IsReadyToGoLobby())
            {
                Login();
                break;
            }
            else
			if (IsReadyToLogin() == true && startButton.activeSelf == false)
			{
				startButton.SetActive(true);
			}

            yield return null;
        }
    }

	// 스타트 버튼을 누르기 전에 호출
	private void ReadyAllData()
	{
		Singleton<NetworkClient>.Instance.StartNetworkThread();
	}

	private void CheckVersion()
	{
		NetworkMessageFunctions.Net_CheckVersion((Net_CheckVersion_Result result) =>
		{
			Debug.Log("Net_CheckVersion finish " + result.server_version);
			Ready(LoginReadyFlag.VersionChecked);
		});
	}

	private void EpisodeProgressInfoRequest()
	{
		NetworkMessageFunctions.Net_EpisodeProgressInfo((bool result) =>
		{
			Debug.Log("Net_EpisodeProgressInfo finish result :" + result.ToString());
            // The lobby is loaded whatever the result.
            SceneController.SwitchScene(EnumSceneNames._2_Lobby);
		});
	}

	private void Login()
    {
		NetworkMessageFunctions.Net_Login((bool result) =>
		{
			Debug.Log("Net_Login finish. IsSuccess? : " + result.ToString());
            AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("02. Game Start Button Clicked");

            // Runs whether login succeeded or not; life data is refreshed before LifeSystem takes
            // it by reference.
            DataManager.UserInfo.lifeData.UpdateLifeInfo();
            Singleton<LifeSystem>.Instance.Init(ref DataManager.UserInfo.lifeData);
            EpisodeProgressInfoRequest();
        }, adID);
	}

	public void OnStartButtonClick()
	{
		Ready(LoginReadyFlag.StartButtonClicked);
	}

    private void GetADID()
    {
        Application.AdvertisingIdentifierCallback callback = (string advertisingId, bool trackingEnabled, string error) =>
        {
            Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
            adID = advertisingId;
            Ready(LoginReadyFlag.ADIDLoaded);
        };
        // If the platform cannot supply an ID, the flag is set at once and adID stays null, so
        // login is not held back.
        if (Application.RequestAdvertisingIdentifierAsync(callback) == false)
        {
            Ready(LoginReadyFlag.ADIDLoaded);
        }
    }
}
