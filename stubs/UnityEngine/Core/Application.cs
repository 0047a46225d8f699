// Stand-in for UnityEngine's Application, Screen and SystemInfo: this machine as a phone (engine not available here).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Handheld }

    public static class Application
    {
        static string dataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        // Set by example/ (--data DIR) or a test; a folder under the system temp folder until then.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) SetDataPath(Path.Combine(Path.GetTempPath(), "unity-standin"));
                return dataPath;
            }
        }

        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Cache");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void SetDataPath(string dir)
        {
            dataPath = Path.GetFullPath(dir);
            Directory.CreateDirectory(dataPath);
            Directory.CreateDirectory(Path.Combine(dataPath, "Cache"));
        }

        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string unityVersion => "2019.4.40f1";
        // Set by example/: not reachable with --no-server.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Sets Engine.QuitRequested and sends OnApplicationQuit; example/ ends the run.
        public static void Quit() => Engine.Quit();

        // Answers on the frame loop with an id made from the device id.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            string id = new Guid(SystemInfo.deviceUniqueIdentifier.Substring(0, 32)).ToString();
            Engine.Post(() => delegateMethod(id, true, ""));
            return true;
        }

        // Handlers run on the frame loop thread; a message logged elsewhere reaches them at the next frame.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            if (Engine.mainThread != null && Engine.mainThread != System.Threading.Thread.CurrentThread)
            {
                Engine.Post(() => RaiseLog(condition, stackTrace, type));
                return;
            }
            foreach (LogCallback h in logMessageReceived.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("[Exception] in logMessageReceived handler: " + e); }
            }
        }

        internal static void Clear()
        {
            targetFrameRate = -1;
            logMessageReceived = null;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static float dpi => 420f;
        public static bool fullScreen { get; set; } = true;
        // -2: the system's setting, as Unity's SleepTimeout.SystemSetting.
        public static int sleepTimeout { get; set; } = -2;

        internal static void Clear()
        {
            fullScreen = true;
            sleepTimeout = -2;
        }
    }

    public static class SystemInfo
    {
        // Stable for a data folder: the same --data DIR is the same device (and player).
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
                return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
            }
        }

        public static string deviceModel => "StandIn Phone";
        public static string deviceName => "standin";
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize
        {
            get { long bytes = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; return bytes > 0 ? (int)(bytes >> 20) : 4096; }
        }
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsMemorySize => 0;
        public static int maxTextureSize => 8192;
    }
}
