// Stand-in for UnityEngine.Debug (Unity engine, not served by any registry): messages go to the console's error stream.
using System;

namespace UnityEngine
{
    public class Debug
    {
        /// <summary>Where messages are written (standard error by default); the host may redirect it.</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Error;

        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Output.WriteLine(level == null ? text : level + ": " + text);
        }

        public static void Log(object message) => Write(null, message);
        public static void Log(object message, Object context) => Write(null, message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogFormat(string format, params object[] args) => Write(null, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write("Assertion failed", "");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write("Assertion failed", message);
        }

        public static bool isDebugBuild => false;
    }
}
