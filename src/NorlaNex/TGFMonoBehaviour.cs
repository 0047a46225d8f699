/*
 * Base component that writes Unity log messages tagged with a per-component name, by default the
 * runtime type name set in Awake. A subclass overriding Awake must call the base or InitLog, since
 * until then the logger is null and every method here does nothing. Errors are written regardless
 * of isLogEnabled.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

namespace NorlaNex
{
	/// <summary>
	/// MonoBehaviour 사용 시 기본적으로 사용됨
	/// - UnityEngine.ILogger를 래핑하여 태그가 붙은 로그를 출력한다
	/// </summary>
	public abstract class TGFMonoBehaviour : MonoBehaviour
	{
		ILogger myLogger;

		private string sTag = "";
		public bool isLogEnabled = true;

		protected virtual void Awake()
		{
			InitLog(GetType().ToString(), true);
		}

		/// <summary>
		/// Can be called again to change the tag or the enable flag.
		/// </summary>
		public void InitLog(string sTag, bool logEnable = true)
		{
			myLogger = Debug.unityLogger;
			this.sTag = sTag;

			isLogEnabled = logEnable;
		}

		/// <summary>
		/// These methods are silenced by this component's isLogEnabled.
		/// </summary>
		public void Log(string msg)
		{
			if (myLogger != null && isLogEnabled)
			{
				myLogger.Log(sTag, msg);
			}
		}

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
			if (myLogger != null)
			{
				myLogger.LogError(sTag, string.Format(format, args));
			}
		}
	}
}
