// Stand-in for the Unity engine (UnityEngine): Debug (the log goes to standard output).
using System;

namespace UnityEngine
{
    public partial class Debug
    {
        private static readonly Logger s_Logger = new Logger();

        public static Logger unityLogger => s_Logger;
        public static Logger logger => s_Logger;

        internal static void Write(LogType type, object message, string stackTrace = null)
        {
            string text = message == null ? "Null" : message.ToString();
            if (s_Logger.logEnabled)
            {
                string prefix;
                switch (type)
                {
                    case LogType.Warning: prefix = "[Warning] "; break;
                    case LogType.Error: prefix = "[Error] "; break;
                    case LogType.Assert: prefix = "[Assert] "; break;
                    case LogType.Exception: prefix = "[Exception] "; break;
                    default: prefix = "[Log] "; break;
                }
                Console.Out.WriteLine(prefix + text);
            }
            // The log event is raised here even when logEnabled is false and nothing was printed;
            // in Unity a disabled logger passes the message on to nothing.
            Application.RaiseLog(text, stackTrace ?? string.Empty, type);
        }

        /// <summary>An exception thrown by game code the engine called: always printed, with its stack.</summary>
        internal static void WriteException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Console.Out.WriteLine("[Exception] " + e);
            Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty, LogType.Exception);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) { if (s_Logger.logEnabled) WriteException(exception); }

    }
}
