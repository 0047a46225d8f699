// Stand-in for the Facebook SDK's FB: initialises on the frame loop and records every app event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public class LoggedEvent
        {
            public string Name;
            public float? ValueToSum;
            public Dictionary<string, object> Parameters;
        }

        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static string AppId { get; set; } = "stand-in-app";
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity is ignored here, unlike the SDK, which uses it to report when its own UI
        /// hides or shows the game; the stub only marks itself initialized and calls onInitComplete
        /// on a later frame.
        /// </summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        // The parameters are copied: callers re-use one dictionary for every event.
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // Nothing is sent to Facebook, unlike the SDK; each event is only appended to
            // LoggedEvents, which keeps growing until Reset.
            LoggedEvents.Add(new LoggedEvent
            {
                Name = logEvent,
                ValueToSum = valueToSum,
                Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)
            });
        }

        public static void Reset()
        {
            LoggedEvents.Clear();
            IsInitialized = false;
        }
    }
}
