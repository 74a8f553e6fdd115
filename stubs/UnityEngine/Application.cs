// Stand-in for the Unity engine (UnityEngine): Application (paths under one data folder, platform,
// Quit ending the host's loop), Time (fed by the frame loop), Screen, SystemInfo, Handheld.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
    }

    public static class Application
    {
        static string dataDir;

        // The data folder: UNITY_DATA_DIR, or ./UnityData under the working folder. A host may set it.
        internal static string DataDirectory
        {
            get
            {
                if (dataDir == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
                    dataDir = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "UnityData") : env);
                }
                return dataDir;
            }
            set { dataDir = value == null ? null : Path.GetFullPath(value); }
        }

        static string Sub(string name)
        {
            string p = Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(p);
            return p.Replace('\\', '/');
        }

        public static string dataPath => Sub("Data");
        public static string persistentDataPath => Sub("Persistent");
        public static string streamingAssetsPath => Sub("StreamingAssets");
        public static string temporaryCachePath => Sub("Cache");

        // The platform the game believes it runs on; a host may change it.
        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        // Set by Quit; the host's frame loop stops when it is true.
        internal static bool isQuitting;
        public static void Quit() { isQuitting = true; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        static string deviceId;
        // UNITY_DEVICE_ID, or an id kept in the data folder so it stays the same between runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null) return deviceId;
                string env = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                if (!string.IsNullOrEmpty(env)) return deviceId = env;
                string file = Path.Combine(Application.DataDirectory, "device_id.txt");
                if (File.Exists(file)) deviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Application.DataDirectory);
                    File.WriteAllText(file, deviceId);
                }
                return deviceId;
            }
        }
        public static bool supportsImageEffects => false;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
