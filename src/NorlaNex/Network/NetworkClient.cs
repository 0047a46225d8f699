using System;
using System.Collections;
using System.Collections.Generic;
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
	/// gets onFailed and is kept; kept events are sent again, in order and without their callbacks,
	/// before the next event and every RETRY_INTERVAL seconds until the server answers them.
	/// </summary>
	public class NetworkClient : MonoBehaviour
	{
		private const float RETRY_INTERVAL = 10f;
		private const int REQUEST_TIMEOUT = 10;

		private readonly List<NetEvent> sendQueue = new List<NetEvent>();
		private readonly List<NetEvent> keptEvents = new List<NetEvent>();
		private Coroutine sendLoop;
		private float nextRetryTime;

		private class Answer
		{
			public bool reached;
			public bool ok;
			public string text;
		}

		/// <summary>
		/// True while must-send events that failed earlier are waiting to be sent again.
		/// </summary>
		public bool IsSyncingOfflineData
		{
			get { return keptEvents.Count > 0; }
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
				if (sendQueue.Count == 0 && (keptEvents.Count == 0 || Time.realtimeSinceStartup < nextRetryTime))
				{
					yield return null;
					continue;
				}

				// 보관된 이벤트가 먼저, 순서대로 나간다
				while (keptEvents.Count > 0)
				{
					Answer answer = new Answer();
					yield return CoPost(keptEvents[0], answer);
					if (answer.reached == false)
					{
						nextRetryTime = Time.realtimeSinceStartup + RETRY_INTERVAL;
						break;
					}
					keptEvents.RemoveAt(0);
				}

				if (sendQueue.Count > 0)
				{
					NetEvent netEvent = sendQueue[0];
					sendQueue.RemoveAt(0);
					yield return CoSendOne(netEvent);
				}
			}
		}

		private IEnumerator CoSendOne(NetEvent netEvent)
		{
			Answer answer = new Answer();
			yield return CoPost(netEvent, answer);

			if (answer.reached == false && netEvent.isMustSend)
			{
				keptEvents.Add(netEvent);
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

		private IEnumerator CoPost(NetEvent netEvent, Answer answer)
		{
			WWWForm form = new WWWForm();
			form.AddField("type", netEvent.type.ToString());
			form.AddField("data", JsonUtility.ToJson(netEvent));

			using (UnityWebRequest request = UnityWebRequest.Post(new Uri(Singleton<SettingValues>.Instance.GameServerUrl.TrimEnd('/') + netEvent.url), form))
			{
				request.timeout = REQUEST_TIMEOUT;
				yield return request.SendWebRequest();

				answer.reached = !request.isNetworkError;
				answer.ok = !request.isNetworkError && !request.isHttpError;
				answer.text = answer.ok ? request.downloadHandler.text : request.error;
				if (answer.ok == false)
				{
					Debug.LogWarning(netEvent.url + " failed: " + request.error);
				}
			}
		}
	}
}
