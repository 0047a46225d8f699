using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace NorlaNex.Network
{
	/// <summary>
	/// Sends NetEvents to the game server, one at a time and in order, from a coroutine on the frame
	/// loop. Each event is POSTed to SettingValues.GameServerUrl + event url as a form with the fields "type" (the
	/// Enum_NetMessageType name) and "data" (JsonUtility.ToJson of the event). A 2xx answer hands the
	/// answer text to onSuccess; an HTTP error or an unreachable server calls onFailed.
	/// A must-send event that could not reach the server (no answer within REQUEST_TIMEOUT seconds)
	/// gets onFailed and is kept as offline data (its type, url and payload, in OFFLINE_DATA_FILE in
	/// the data folder); kept events are sent again, in order and without their callbacks, before the
	/// next event and every RETRY_INTERVAL seconds until the server answers them. Those left by an
	/// earlier run are sent again as soon as the client is made, before the login starts the send loop.
	/// </summary>
	public class NetworkClient : MonoBehaviour
	{
		private const float RETRY_INTERVAL = 10f;
		private const int REQUEST_TIMEOUT = 10;
		private const string OFFLINE_DATA_FILE = "offlineData.dat";

		[Serializable]
		private class KeptEvent
		{
			public string type;
			public string url;
			public string data;
		}

		[Serializable]
		private class KeptEvents
		{
			public List<KeptEvent> list = new List<KeptEvent>();
		}

		private readonly List<NetEvent> sendQueue = new List<NetEvent>();
		private KeptEvents kept;
		private bool isSyncing;
		private Coroutine sendLoop;
		private float nextRetryTime;

		private class Answer
		{
			public bool reached;
			public bool ok;
			public string text;
		}

		/// <summary>
		/// True while kept events are being sent again (until one does not reach the server or all are answered).
		/// </summary>
		public bool IsSyncingOfflineData
		{
			get { return isSyncing; }
		}

		private static string OfflineDataPath
		{
			get { return Path.Combine(Application.persistentDataPath, OFFLINE_DATA_FILE); }
		}

		private void Awake()
		{
			kept = File.Exists(OfflineDataPath) ? JsonUtility.FromJson<KeptEvents>(File.ReadAllText(OfflineDataPath)) : new KeptEvents();
			if (kept.list.Count > 0)
			{
				StartCoroutine(CoSendKept());
			}
		}

		public void StartNetworkThread()
		{
			if (sendLoop == null)
			{
				sendLoop = StartCoroutine(CoSendLoop());
			}
		}

		public void SendToServer(NetEvent netEvent)
		{
			sendQueue.Add(netEvent);
		}

		public void SendToServerImmidiately(NetEvent netEvent)
		{
			StartCoroutine(CoSendOne(netEvent));
		}

		private IEnumerator CoSendLoop()
		{
			while (true)
			{
				if (sendQueue.Count == 0 && (kept.list.Count == 0 || Time.realtimeSinceStartup < nextRetryTime))
				{
					yield return null;
					continue;
				}

				// 보관된 이벤트가 먼저, 순서대로 나간다
				if (kept.list.Count > 0)
				{
					yield return CoSendKept();
				}

				if (sendQueue.Count > 0)
				{
					NetEvent netEvent = sendQueue[0];
					sendQueue.RemoveAt(0);
					yield return CoSendOne(netEvent);
				}
			}
		}

		private IEnumerator CoSendKept()
		{
			isSyncing = true;
			while (kept.list.Count > 0)
			{
				Answer answer = new Answer();
				yield return CoPost(kept.list[0].type, kept.list[0].url, kept.list[0].data, answer);
				if (answer.reached == false)
				{
					nextRetryTime = Time.realtimeSinceStartup + RETRY_INTERVAL;
					break;
				}
				kept.list.RemoveAt(0);
				SaveOfflineData();
			}
			isSyncing = false;
		}

		private void SaveOfflineData()
		{
			File.WriteAllText(OfflineDataPath, JsonUtility.ToJson(kept));
		}

		private IEnumerator CoSendOne(NetEvent netEvent)
		{
			Answer answer = new Answer();
			string data = JsonUtility.ToJson(netEvent);
			yield return CoPost(netEvent.type.ToString(), netEvent.url, data, answer);

			if (answer.reached == false && netEvent.isMustSend)
			{
				kept.list.Add(new KeptEvent { type = netEvent.type.ToString(), url = netEvent.url, data = data });
				SaveOfflineData();
			}

			try
			{
				if (answer.ok)
				{
					if (netEvent.onSuccess != null) netEvent.onSuccess(answer.text);
				}
				else
				{
					if (netEvent.onFailed != null) netEvent.onFailed();
				}
			}
			catch (Exception e)
			{
				// 콜백 오류로 전송 루프가 멈추지 않도록
				Debug.LogError(netEvent.url + " callback failed: " + e);
			}
		}

		private IEnumerator CoPost(string type, string url, string data, Answer answer)
		{
			WWWForm form = new WWWForm();
			form.AddField("type", type);
			form.AddField("data", data);

			using (UnityWebRequest request = UnityWebRequest.Post(new Uri(Singleton<SettingValues>.Instance.GameServerUrl.TrimEnd('/') + url), form))
			{
				request.timeout = REQUEST_TIMEOUT;
				yield return request.SendWebRequest();

				answer.reached = !request.isNetworkError;
				answer.ok = !request.isNetworkError && !request.isHttpError;
				answer.text = answer.ok ? request.downloadHandler.text : request.error;
				if (answer.ok == false)
				{
					Debug.LogWarning(url + " failed: " + request.error);
				}
			}
		}
	}
}
