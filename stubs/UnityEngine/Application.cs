// Stand-in for UnityEngine.Application, Debug and Screen: the game runs as its Android player, logs go
// to standard output, and the screen is the host's portrait display. It is a release build unless
// $GAME_DEVELOPMENT_BUILD is 1 (Unity's "Development Build" setting).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0.0"; } }
        public static string identifier { get { return "com.example.sprintgame"; } }
        /// <summary>The phone is online: the outside services are the stand-ins, and the game's own servers answer from files.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>The frame rate the player asks the device for; the host's frames keep their own pace.</summary>
        public static int targetFrameRate = -1;

        /// <summary>$GAME_DATA_DIR when set, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "StickSprint");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>The phone would open the link; here it is printed.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>The player's own files: the program's folder.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }

        public static string temporaryCachePath
        {
            get
            {
                string dir = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("GAME_DEVELOPMENT_BUILD") == "1"; } }

        public static void Log(object message) { Application.Log(message?.ToString() ?? "Null", "", LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Log("Warning: " + message, "", LogType.Warning); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Application.Log("Error: " + message, "", LogType.Error); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        /// <summary>How long the phone waits before dimming the screen (a SleepTimeout value or seconds).</summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
