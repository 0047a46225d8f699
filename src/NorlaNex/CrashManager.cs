/*
 * Collects crashes and error logs into a local error file, each with a device and scene report.
 * Awake subscribes one handler to the app domain's unhandled exceptions and one to Unity's log
 * callback, and OnDestroy removes both. The exception handler turns the exception into message and
 * stack text and hands them to CaptureLog, which the Unity callback also feeds directly, so both
 * sources share one filter and one report format. ErrorPostPorcess separately replaces waiting
 * popups with an error popup.
 */
using NorlaNex.Popup;
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace NorlaNex
{
    public class CrashManager : MonoBehaviour
    {
		private void Awake()
        {
            // UnHandled Exception 이벤트 핸들러
            AppDomain.CurrentDomain.UnhandledException += onUncaughtExceptionHandler;
            // 콜백 리스너
            Application.logMessageReceived += CaptureLog;
        }

        private void OnDestroy()
        {
            // Both events are static, so without unsubscribing they would keep calling into this
            // component after it is destroyed.
            AppDomain.CurrentDomain.UnhandledException -= onUncaughtExceptionHandler;
            Application.logMessageReceived -= CaptureLog;
        }

        // 위에서 등록한 예외에 대한 핸들러
        private void onUncaughtExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // A missing argument or exception object leaves nothing to report.
            if (args == null || args.ExceptionObject == null)
            {
                return;
            }
            // Only an Exception, or any subclass such as NullReferenceException, is logged.
            if (!(args.ExceptionObject is Exception))
            {
                return;
            }

            Exception ex = (Exception)args.ExceptionObject; // 예외 오브젝트 추출
            // The stack is rebuilt from the exception itself, with file and line details
            // requested, because the unhandled-exception event supplies no stack string of its
            // own.
            StackTrace st = new StackTrace(ex, true);      // 스택 추출
            // The message is the exception's type name followed by its Message text.
            string message = ex.GetType() + ": " + ex.Message;
            string stacktrace = st.ToString();

            CaptureLog(message, stacktrace, LogType.Exception);
        }

        private void CaptureLog(string message, string stackTrace, LogType type)
        {
            // Only errors and exceptions are written; plain logs, warnings and asserts pass
            // through untouched.
            if (type == LogType.Exception || type == LogType.Error)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(message);
                builder.AppendLine(stackTrace);
                // Twenty arguments fill placeholders 0 to 19 in order: device, OS and language,
                // memory and CPU, screen, GPU and texture limits, then the active scene and engine
                // version.
                builder.AppendFormat("{0} {1} {2} {3}\n{4}, {5}, {6}, {7}x {8}\n{9}x{10} {11}dpi FullScreen {12}, {13}, {14} vmem: {15} Fill: {16} Max Texture: {17}\n\n Scene {18}, Unity Version {19}\n\n",
                    SystemInfo.deviceModel,
                    SystemInfo.deviceName,
                    SystemInfo.deviceType,
                    SystemInfo.deviceUniqueIdentifier,
                    SystemInfo.operatingSystem,
                    Application.systemLanguage,
                    SystemInfo.systemMemorySize,
                    SystemInfo.processorCount,
                    SystemInfo.processorType,
                    Screen.currentResolution.width,
                    Screen.currentResolution.height,
                    Screen.dpi,
                    Screen.fullScreen,
                    SystemInfo.graphicsDeviceName,
                    SystemInfo.graphicsDeviceVendor,
                    SystemInfo.graphicsMemorySize,
                    "",
                    SystemInfo.maxTextureSize,
                SceneManager.GetActiveScene().name,
                Application.unityVersion);
                builder.AppendLine();
                // Goes to the error file, where Filelogger prefixes the whole block with a single
                // timestamp.
                Filelogger.ErrorLog(builder.ToString());
            }
        }

        private IEnumerator SendDebugMessageToServer(string debugText)
        {
            Filelogger.ErrorLog(debugText);
            yield return 0;
        }

        /// <summary>
        /// Clears only waiting popups, then opens the error popup with showAfterActiveIsClosed set,
        /// so it waits behind a popup that is still current and appears when that one closes.
        /// </summary>
        private void ErrorPostPorcess(string sMessage)
        {
            PopupManager.Instance.ClearStackWithoutAnimation();
            var popup = PopupManager.Instance.ShowPopup(PopupLibrary.Instance.ErrorPopup, true); 
            popup.GetComponent<ErrorPopup>().SetErrorMessage(sMessage);
        }
    }
}
