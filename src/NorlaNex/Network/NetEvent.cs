using System;

namespace NorlaNex.Network
{
	/// <summary>
	/// One message to the server. The public fields of the subclass (and ca_uid) are the payload;
	/// the members below are NonSerialized so they stay out of the JSON.
	/// </summary>
	public class NetEvent
	{
		public string ca_uid;

		[NonSerialized] public bool isMustSend;
		[NonSerialized] public Enum_NetMessageType type;
		[NonSerialized] public string url;
		[NonSerialized] public Action<string> onSuccess;
		[NonSerialized] public Action onFailed;

		public NetEvent(bool isMustSend, Enum_NetMessageType type, string url, Action<string> onSuccess, Action onFailed)
		{
			this.isMustSend = isMustSend;
			this.type = type;
			this.url = url;
			this.onSuccess = onSuccess;
			this.onFailed = onFailed;
		}
	}
}
