// Stand-in for the Unity engine (UnityEngine): Application.
using System;
using System.IO;

namespace UnityEngine
{
    public partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Set by Quit; the loop stops at the end of the frame.</summary>
        public static bool isQuitting { get; internal set; }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// A fixed string here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        /// <summary>
        /// Always English here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solvenex");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string dir = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit() { isQuitting = true; }

        /// <summary>
        /// Only prints the URL to standard output; Unity hands the URL to the platform to open.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler == null) return;
            if (s_InLogCallback) return;
            s_InLogCallback = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e) { Console.Out.WriteLine("[Exception] " + e); }
            finally { s_InLogCallback = false; }
        }

        [ThreadStatic] private static bool s_InLogCallback;

        internal static void ResetAll()
        {
            isQuitting = false;
            targetFrameRate = -1;
            runInBackground = true;
            logMessageReceived = null;
        }
    }
}
