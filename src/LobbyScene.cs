/*
 * Drives the lobby screen. On start it loads the saved episode, enables back-key handling, shows
 * the current level number and requests that level's spec from the level server. It also refreshes
 * lives, starts title music and may offer the starter pack. Episode choices flow from the episode
 * select window back into SwitchEpisode, which reloads the episode view and tells the game server.
 * Starting a level first runs every pending back-key action, then opens the level start popup,
 * with a bonus life popup in front when no lives remain.
 */
using System;
using NorlaNex;
using NorlaNex.Popup;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using NorlaNex.Network;


public class LobbyScene : MonoBehaviour
{
	#region 변수
	//==============================================================

    [SerializeField]
    private UIEpisodeDataContainer episodeDataContainer;

    [SerializeField]
    private UISlotItemSelectWindow uiSlotItemSelectWindow;

    [SerializeField]
    private UIEpisodeSelectWindow prefEpisodeSelectWindow;
    private UIEpisodeSelectWindow uiEpisodeSelectWindow;

	[SerializeField]
	private Text playLevelNo;
	//==============================================================
	#endregion 변수

	#region 함수
	//=========================================================
	private void Start()
    {
        SwitchEpisode(DataManager.EpisodeProgress.currentEpisodeNo, DataManager.EpisodeProgress.currentEpisodeSubNo);
		Singleton<BackButtonHandler>.Instance.StartBackButtonEvent();
		playLevelNo.text = DataManager.UserInfo.GetCurrentGameLevel().ToString();
		PrepareLevelData();
		Singleton<LifeSystem>.Instance.UpdateLifeInfo();
		if (DataManager.GameInfo.Option_BGM)
		{
			if (!AudioController.IsPlaying("BGM_Title"))
			{
				AudioController.PlayMusic("BGM_Title");
			}
		}


		CheckStartPackPopUp();
        
    }
	
	private void CheckStartPackPopUp()
	{
		if (CanPopUpStartPackPopUp())
		{
            PopupManager.Instance.ShowPopup(PopupLibrary.Instance.PopUpStaterPack, false, false, false, null, true);
		}
	}

	private bool CanPopUpStartPackPopUp()
	{
		UserInfoContainer userInfo = DataManager.UserInfo;

		// Compares day-of-month numbers only, using local time from DateTime.Now.
		bool isDayChanged = userInfo.statisticInfo.starter_back_last_close_day != DateTime.Now.Day;
		bool isEnoughLevel = DataManager.UserInfo.myInfo.current_game_level >= 24;
		bool isCongratsPopUp = (DataManager.UserInfo.statisticInfo.boughtMove == 1);
		bool isTryBelowTwo = userInfo.statisticInfo.level_try_all_count_this_session < 2;
		bool alreadyBoughtStartPack = (DataManager.UserInfo.statisticInfo.boughtStartPack == 1);
        
        
        bool normalConditionsAreMet = isDayChanged && !alreadyBoughtStartPack && isTryBelowTwo;

		// Both branches share the base conditions, so this equals base && (level >= 24 ||
		// boughtMove == 1). For example, level 30 on a different day with one try this session and
		// no starter purchase shows the popup, while a second try hides it.
		return ((normalConditionsAreMet && isEnoughLevel) || (normalConditionsAreMet && isCongratsPopUp));
	}
    
	//에피소드 셀렉 버튼 눌렀을 때
	public void OnOpenEpisodeSelect()
	{
		// Created under this transform on first use and reused afterwards.
		if (uiEpisodeSelectWindow == null)
		{
			uiEpisodeSelectWindow = GameObject.Instantiate<UIEpisodeSelectWindow>(prefEpisodeSelectWindow, transform);
			uiEpisodeSelectWindow.Init();
		}

		Debug.Log("OnOpenEpisodeSelect");
		// SwitchEpisode is the selection callback, and it also closes this window.
		uiEpisodeSelectWindow.OpenEpisodeSelectWindow(DataManager.EpisodeProgress.episodeProgressInfo, SwitchEpisode);
    }


    private void SwitchEpisode(int episodeNo, int episodeSubNo)
    {
        episodeDataContainer.LoadEpsodeData(episodeNo, episodeSubNo, uiSlotItemSelectWindow);

		// Also reached from Start before any window exists, hence the null check.
		if (uiEpisodeSelectWindow != null && uiEpisodeSelectWindow.isActiveAndEnabled)
		{
			uiEpisodeSelectWindow.OnClose();
		}
		// A canvas named Canvas_Login still present here is destroyed and the loading funnel step
		// reported; later calls find none.
		GameObject loginCanvas = GameObject.Find("Canvas_Login");

		if (loginCanvas != null)
		{
            AppEventManager.AppEvent_INITIAL_LAUNCH_FUNNEL("03. Loading Resources Finished");
            Destroy(loginCanvas);
		}
		NetworkMessageFunctions.Net_SwitchEpisode(GlobalFunctions.GetEpisodeCode(episodeNo, episodeSubNo));

    }
    
	public void OnLevelStart()
	{
		Debug.Log("Level start");
		// Empties the back-key stack by running every registered action before any start popup
		// opens.
		Singleton<BackButtonHandler>.Instance.ExecuteAll();

		if (Singleton<LifeSystem>.Instance.CurrentLifeCount <= 0)
		{
			// The level start popup opens only after the bonus life popup closes.
			var lifePopup = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.BonusLifePopup, true, false, false, null, true).GetComponent<BonusLifePopup>();
			lifePopup.OnPopupClosedAction = () => {
				PopupManager.Instance.ShowPopup(PopupLibrary.Instance.LevelStartPopup, true, false, false, null, true);
			};
		}
		else
		{
			PopupManager.Instance.ShowPopup(PopupLibrary.Instance.LevelStartPopup, true, false, false, null, true);
		}
		
	}

	private void PrepareLevelData()
	{
		LoadGameData(DataManager.UserInfo.GetCurrentGameLevel());
	}

	public void LoadGameData(int level)
	{
		// Posts to the level spec URL; OnLoadComplete receives the reply asynchronously.
		var request = new BestHTTP.HTTPRequest(new Uri(Singleton<SettingValues>.Instance.LevelSpecUrl), BestHTTP.HTTPMethods.Post, OnLoadComplete);
		JSONObject query = new JSONObject();

        query.AddField("cmd", "get_data");
		query.AddField("id", 0);
		var param = new JSONObject();
		param.AddField("op", "select");
        param.AddField("from", "spec_game");
        var where = new JSONObject();
		where.AddField("gid", level);
		param.AddField("where", where);
		query.AddField("params", param);
		
		// Serialises to cmd get_data, id 0 and params {op: select, from: spec_game, where: {gid:
		// level}}, sent as the commands form field.
		string commandString = query.ToString();

		request.AddField("commands", commandString);
		request.Send();
	}

	void OnLoadComplete(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		// A null response is dropped, leaving the stored level data unchanged.
		if (resp == null)
			return;

		JSONObject json = new JSONObject(resp.DataAsText);
		// Reads the result object of the reply's first element and maps it onto LevelData.
		LevelData levelData = JsonUtility.FromJson<LevelData>(json[0]["result"].ToString());

		DataManager.LevelData.UpdateLevelData(levelData);
	}
	#endregion 함수
}
