/*
 * Tagged logging like TGFMonoBehaviour's, for plain classes, wrapping Unity's default logger.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace NorlaNex
{
	public class TLog
	{
		ILogger myLogger;

		private bool isLogEnabled = false;
		private string sTag = "";

		public TLog(string sTag, bool logEnable = true)
		{
			myLogger = Debug.unityLogger;
			this.sTag = sTag;

			isLogEnabled = logEnable;
		}

		/// <summary>
		/// Calls to Log are dropped, argument evaluation included, wherever the __DEV symbol is not
		/// defined at the call site.
		/// </summary>
		[Conditional("__DEV")]
		public void Log(string msg)
		{
			if (myLogger != null && isLogEnabled)
			{
				myLogger.Log(sTag, msg);
			}
		}

		[Conditional("__DEV")]
		public void Log(string format, params object[] args)
		{
			if (myLogger != null && isLogEnabled)
			{
				myLogger.Log(sTag, string.Format(format, args));
			}
		}


        public void LogError(string msg)
		{
			if (myLogger != null)
			{
				myLogger.LogError(sTag, msg);
			}
		}

		public void LogError(string format, params object[] args)
		{
			// Unlike the plain overload, formatted errors are also silenced when logging is
			// disabled, as with SceneController's TLog.
			if (false == isLogEnabled)
			{
				return;
			}

			if (myLogger != null)
			{
				myLogger.LogError(sTag, string.Format(format, args));
			}
		}
	}
}
