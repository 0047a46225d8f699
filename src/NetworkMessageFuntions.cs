/*
 * Wraps each server message in a static helper that builds a NetEvent request, parses the reply
 * string with JsonUtility into a matching result class and reports through a callback. Each helper
 * passes one handler for a reply and one for failure. Device authentication sends with
 * SendToServerImmidiately and the others queue with SendToServer. Failure handlers report false or
 * null, except the version and slot helpers, which build a result from local data, and the login
 * and progress helpers, which first hand null to DataManager. Request classes store their
 * arguments in public fields.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using NorlaNex;
using NorlaNex.Network;
using NorlaNex.Popup;
using System;
using UnityEngine;

public class NetworkMessageFunctions : NetworkClient
{
	/// <summary>
	/// onComplete receives the server's ca_uid only when the device is reported as new; a known
	/// device or a failed request yields null.
	/// </summary>
	public static void Net_AuthDevice(Action<string> onComplete, string ca_uid)
	{
		Net_AuthDevice command = new Net_AuthDevice((string resultData) =>
		{
			Net_AuthDevice_Result result = JsonUtility.FromJson<Net_AuthDevice_Result>(resultData);

			if (result.is_new)
			{
				onComplete(result.ca_uid);
			}
			else
			{
				onComplete(null);
			}
		},
		() =>
		{
			onComplete(null);
		},
		ca_uid);

		// Unlike the other helpers, this one sends immediately.
		Singleton<NetworkClient>.Instance.SendToServerImmidiately(command);
	}

    public static void Net_EpisodeStartEnd(int episodeNo, int episodeSubNo, byte startOrEnd, Action<bool> onComplete)
    {
        Net_EpisodeStartEnd command = new Net_EpisodeStartEnd((string resultData) =>
        {
            Net_ResultBase result = JsonUtility.FromJson<Net_ResultBase>(resultData);
            // Relays the server's result flag; a failed request reports false.
            onComplete(result.result);
        },
        () =>
        {
            onComplete(false);
        },
        episodeNo,
        episodeSubNo,
        startOrEnd
        );

        Singleton<NetworkClient>.Instance.SendToServer(command);
    }

    /// <summary>
    /// The price is checked against the local coin balance before anything is sent; a shortfall
    /// reports false with -1 as the balance.
    /// </summary>
    public static void Net_SelectEpisodeSlot(int episodeNo, int episodeSubNo, int slotNo, int imageIdx, int price, Action<bool, int> onComplete)
    {
        // 앞에서 체크하지만 그래도 다시 한번 체크해야한다.. 패킷을 보내기 전에
        if(false == DataManager.UserInfo.IsEnoughToSpendCoin(price))
        {
            Debug.LogError("돈이 없는데 여기까지 들어오면 안된다.");
            onComplete(false, -1);
            return;
        }

        Net_SelectEpisodeSlot command = new Net_SelectEpisodeSlot((string resultData) =>
        {
            Net_SelectEpisodeSlot_Result result = JsonUtility.FromJson<Net_SelectEpisodeSlot_Result>(resultData);

            // Coins are deducted locally and then compared with remain_coin; a mismatch is only
            // logged, and the caller gets the server's figure. For example, 500 coins and price
            // 100 give 400 locally, which matches a server 400 with no log.
            DataManager.UserInfo.SpendCoin(price);
            if(DataManager.UserInfo.myInfo.coin != result.remain_coin)
            {
                Debug.LogErrorFormat("mine:{0} != server:{1} mismatch", DataManager.UserInfo.myInfo.coin, result.remain_coin);
            }

            onComplete(result.result, result.remain_coin);
        },
        () =>
        {
            // On failure the local deduction still happens, and success is reported with the local
            // balance.
            int current = DataManager.UserInfo.SpendCoin(price);
            onComplete(true, current);
        },
        episodeNo,
        episodeSubNo,
        slotNo,
        imageIdx,
        price
        );

        Singleton<NetworkClient>.Instance.SendToServer(command);
    }

    /// <summary>
    /// No callbacks are attached, so nothing learns whether the move was accepted.
    /// </summary>
    public static void Net_SwitchEpisode(int episodeCode)
    {
        Net_SwitchEpisode command = new Net_SwitchEpisode(episodeCode);
        Singleton<NetworkClient>.Instance.SendToServer(command);
    }

    public static void Net_CheckVersion(Action<Net_CheckVersion_Result> onComplete)
    {
		// The locale is a fixed "en", while version and device type come from SettingValues.
		Net_CheckVersion command = new Net_CheckVersion(false, (string resultData) =>
		{
			Net_CheckVersion_Result result = JsonUtility.FromJson<Net_CheckVersion_Result> (resultData);
			// Cached in GameInfo so a later failed check can reuse it.
			DataManager.GameInfo.server_version = result.server_version;
			onComplete(result);
		},
		() =>
		{
			// Builds a result from the cached version with only server_version filled, so callers
			// such as the login flow proceed either way.
			Net_CheckVersion_Result result = new Net_CheckVersion_Result();
			result.server_version = DataManager.GameInfo.server_version;
			onComplete(result);
		},
        "en",
		Singleton<SettingValues>.Instance.Version,
        Singleton<SettingValues>.Instance.DeviceType
		);

		Singleton<NetworkClient>.Instance.SendToServer(command);
    }

    public static void Net_Login(Action<bool> onComplete, string adID)
	{
		// Sends the device's unique identifier, the advertising ID, the stored ca_uid and an empty
		// fb_access_token.
		Net_Login command = new Net_Login((string resultData) =>
		{
			Net_Login_Result result = JsonUtility.FromJson<Net_Login_Result> (resultData);
			// The parsed user data is handed to DataManager before the caller hears of success.
			Singleton<DataManager>.Instance.SetUserDataFromServer(result.data);

			onComplete(true);
		},
		() =>
		{
			// A failed login still calls SetUserDataFromServer, passing null.
			Singleton<DataManager>.Instance.SetUserDataFromServer(null);
            onComplete(false);
		},
		SystemInfo.deviceUniqueIdentifier,
		adID, 
		DataManager.GetCAUID(),
        ""
		);

		Singleton<NetworkClient>.Instance.SendToServer(command);
	}

	public static void Net_EpisodeProgressInfo(Action<bool> onComplete)
	{
		Net_EpisodeProgressInfo command = new Net_EpisodeProgressInfo(
			(string resultData) =>
			{
				Net_EpisodeProgressInfo_Result result = JsonUtility.FromJson<Net_EpisodeProgressInfo_Result>(resultData);

				// A reply that parses to null is logged, passed on as null data and reported as
				// false.
				if(result == null)
				{
					Debug.LogError("Net_EpisodeProgressInfo_Result is null");
				}
                
				Singleton<DataManager>.Instance.SetEpisodeDataFromServer(result?.data);
				onComplete(result != null);
			},
			() =>
			{
				Singleton<DataManager>.Instance.SetEpisodeDataFromServer(null);
				onComplete(false);
			}
		);

		Singleton<NetworkClient>.Instance.SendToServer(command);
	}

	public static void Net_SendData(bool bMustSend, string value, Enum_NetMessageType messageType, Action<bool> onComplete)
    {
        Net_SendData command = new Net_SendData(
            bMustSend,
            (string resultData) =>
            {
                // Relays the result flag; the caller's message type is sent under the fixed
                // /test/test path.
                Net_ResultBase result = JsonUtility.FromJson<Net_ResultBase>(resultData);
                onComplete(result.result);
            },
            () =>
            {
                onComplete(false);
            },
            messageType,
            value
        );

        Singleton<NetworkClient>.Instance.SendToServer(command);
    }

	public static void Net_GamePlayEnd(int gid, int score, bool isClear, Action<bool> onComplete)
	{
        Net_GamePlayEnd command = new Net_GamePlayEnd((string resultData) =>
        {
            Net_ResultBase result = JsonUtility.FromJson<Net_ResultBase>(resultData);

            // Null-checked, so a reply that parses to null reports false.
            onComplete(result != null && result.result);
        },
        () =>
        {
            onComplete(false);
        },
        gid,
        score,
        isClear);

        Singleton<NetworkClient>.Instance.SendToServer(command);
	}

	public static void Net_TestMessage(bool bMustSend, string testVal, Action<bool, Net_TestMessage_Result> onComplete)
	{
		Net_TestMessage command = new Net_TestMessage(
			(string resultData) =>
			{
				Net_TestMessage_Result result = JsonUtility.FromJson<Net_TestMessage_Result>(resultData);
                // The parsed result is passed through unchecked with true; failure gives false and
                // null.
                onComplete(true, result);
			},
			() =>
			{
				onComplete(false, null);
			},
            bMustSend,
            testVal);

		Singleton<NetworkClient>.Instance.SendToServer(command);
	}


}

public class Net_SendData : NetEvent
{
    public string value;

    /// <summary>
    /// The first base argument is the must-send flag, here chosen by the caller.
    /// </summary>
    public Net_SendData(bool isMustSend, Action<string> onSuccess, Action onFailed, Enum_NetMessageType messageType, string value) : base(isMustSend, messageType, "/test/test", onSuccess, onFailed)
    {
        this.value = value;
    }
}

#region Data_DownLoad

public class Net_CheckLevelVersion : NetEvent
{
    public int gid;
    public string level_version;

    /// <summary>
    /// Only level_version is assigned by this constructor.
    /// </summary>
    public Net_CheckLevelVersion(bool isMustSend, Action<string> onSuccess, Action onFailed, string levelVersion) : base(isMustSend, Enum_NetMessageType.check_level_version, "/level/version", onSuccess, onFailed)
    {
        level_version = levelVersion;
    }
}

public class Net_CheckLevelVersion_Result : Net_ResultBase
{
    public LevelInfo newLevelData;
}

//=========================================================================

#endregion

#region gameplay/(end, offline_end)

public class Net_GamePlayEnd : NetEvent
{
    public int gid;
    public int score;
    public bool isClear;
    /// <summary>
    /// Always built with must-send true, as are Net_EpisodeStartEnd and Net_SelectEpisodeSlot.
    /// </summary>
    public Net_GamePlayEnd(Action<string> onSuccess, Action onFailed, int gid, int score, bool isClear) : base(true, Enum_NetMessageType.game_play_end, "/gameplay/end", onSuccess, onFailed)
    {
        this.gid = gid;
        this.score = score;
        this.isClear = isClear;
    }
}


public class Net_TestMessage : NetEvent
{
    public string test_value;

    public Net_TestMessage(Action<string> onSuccess, Action onFailed, bool isMustSend, string test_value) : base(isMustSend, Enum_NetMessageType.test_message, "/test/test", onSuccess, onFailed)
    {
        this.test_value = test_value;
    }
}

public class Net_TestMessage_Result : Net_ResultBase
{
    public string test_result_value;
}

//=========================================================================
#endregion

#region auth
//=========================================================================

public class Net_AuthDevice : NetEvent
{
	public string device_id;

	public Net_AuthDevice(Action<string> onSuccess, Action onFailed, string deviceID) : base(false, Enum_NetMessageType.switch_episode, "/auth/device", onSuccess, onFailed)
	{
		device_id = deviceID;
	}
}

[Serializable]
public class Net_AuthDevice_Result : Net_ResultBase
{
	/// <summary>
	/// Read by Net_AuthDevice to decide whether ca_uid is passed on.
	/// </summary>
	public bool is_new;
	public string ca_uid;
}

[Serializable]
public class Net_CheckVersion : NetEvent
{
	public int version;
	public string locale;
	public string device;

	public Net_CheckVersion(bool isMustSend, Action<string> onSuccess, Action onFailed, string locale, int version, string deviceType) : base(isMustSend, Enum_NetMessageType.check_version, "/auth/version", onSuccess, onFailed)
    {
		this.version = version;
		this.locale = locale;
		this.device = deviceType;
	}
}

[Serializable]
public class Net_CheckVersion_Result : Net_ResultBase
{
	/// <summary>
	/// Cached into GameInfo by Net_CheckVersion.
	/// </summary>
	public int server_version;
	public int force_update;
	public string title;
	public string message;
	public string link;
	public int lang_en_ver;
}

public class Net_EpisodeProgressInfo : NetEvent
{
	public Net_EpisodeProgressInfo(Action<string> onSuccess, Action onFailed)
		: base(false, Enum_NetMessageType.episode_progress_info, "/episode/info", onSuccess, onFailed)
	{

	}
}

[Serializable]
public class Net_EpisodeProgressInfo_Result : Net_ResultBase
{
	public EpisodeProgressContainer data;

	/// <summary>
	/// Calls data.ToString, so data must be non-null here.
	/// </summary>
	public override string ToString()
	{
		return string.Format("result:{0}, msgIdx:{1}, episodeProgressData :{2},", result, messageIdx, data.ToString());
	}
}

public class Net_EpisodeStartEnd : NetEvent
{
    public int episodeNo;
    public int episodeSubNo;
    public byte startOrEnd;

    public Net_EpisodeStartEnd(Action<string> onSuccess, Action onFailed, int episodeNo, int episodeSubNo, byte startOrEnd) 
        : base(true, Enum_NetMessageType.episode_startend, "/episode/startend", onSuccess, onFailed)
    {
        this.episodeNo = episodeNo;
        this.episodeSubNo = episodeSubNo;
        this.startOrEnd = startOrEnd;
    }
}

[Serializable]
public class Net_Login : NetEvent
{
	public string device_id;
	public string adID;
	public string fb_access_token;

	/// <summary>
	/// ca_uid is assigned but not declared in this class, so it comes from the base class.
	/// </summary>
	public Net_Login(Action<string> onSuccess, Action onFailed, string deviceID, string adID, string ca_uid, string fb_access_token) : base(false, Enum_NetMessageType.login, "/auth/login", onSuccess, onFailed)
	{
		this.device_id = deviceID;
		this.adID = adID;
		this.ca_uid = ca_uid;
		this.fb_access_token = fb_access_token;
	}
}

[Serializable]
public class Net_Login_Result : Net_ResultBase
{
    public UserInfoContainer data;

    public override string ToString()
    {
		return string.Format("result:{0}, msgIdx:{1}, ca_uid:{2}, fb_", result, messageIdx, data.myInfo.ca_uid);
	}
}

public class Net_SelectEpisodeSlot : NetEvent
{
    public int itemID;
    public bool isPurchase;

    /// <summary>
    /// Episode, sub-episode, slot and image index are folded into one itemID by
    /// GlobalFunctions.GetSlotItemCode, and any nonzero price marks the request as a purchase.
    /// </summary>
    public Net_SelectEpisodeSlot(Action<string> onSuccess, Action onFailed,
            int episodeNo, int episodeSubNo, int slotNo, int imageIdx, int price) 
        : base(true, Enum_NetMessageType.select_episode_slot, "/episode/save", onSuccess, onFailed)
    {
        itemID = GlobalFunctions.GetSlotItemCode(episodeNo, episodeSubNo, slotNo, imageIdx);
        isPurchase = (price != 0);
    }
}

public class Net_SelectEpisodeSlot_Result : Net_ResultBase
{
    /// <summary>
    /// Compared with the locally computed balance after a slot selection.
    /// </summary>
    public int remain_coin;
}

public class Net_SwitchEpisode : NetEvent
{
    public int episodeCode;

    /// <summary>
    /// Both callbacks are null, so the reply is not handled.
    /// </summary>
    public Net_SwitchEpisode(int episodeCode) : base(false, Enum_NetMessageType.switch_episode, "/episode/move", null, null)
    {
        this.episodeCode = episodeCode;
    }
}
#endregion
//=========================================================================
