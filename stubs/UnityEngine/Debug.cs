// Stand-in for UnityEngine.Debug (Unity engine, not served by any registry): messages go to the console's error stream.
using System;

namespace UnityEngine
{
    public class Debug
    {
        private static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(level == null ? text : level + ": " + text);
        }

        public static void Log(object message) => Write(null, message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
    }
}
