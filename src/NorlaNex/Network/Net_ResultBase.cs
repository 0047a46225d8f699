using System;

namespace NorlaNex.Network
{
	/// <summary>
	/// Common head of every server answer; the subclasses add the message's own fields.
	/// </summary>
	[Serializable]
	public class Net_ResultBase
	{
		public bool result;
		public int messageIdx;

		public override string ToString()
		{
			return string.Format("result:{0}, msgIdx:{1}", result, messageIdx);
		}
	}
}
