using System;

namespace BRIREVAN
{
    /// <summary>
    /// Application log. A message is written to the Unity console only when its level is in
    /// LogLevels, and then also handed to the Logger that writes the log file.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Levels written; ApplicationManager sets them at start and from the command line.
        /// </summary>
        public static LogLevels LogLevels { get; set; } = LogLevels.Error | LogLevels.Warning | LogLevels.Info;

        /// <summary>
        /// Every message written, with its level.
        /// </summary>
        internal static event Action<LogLevels, string> Written;

        public static void Error(object message, params object[] args)
        {
            Write(LogLevels.Error, message, args);
        }

        public static void Warning(object message, params object[] args)
        {
            Write(LogLevels.Warning, message, args);
        }

        public static void Info(object message, params object[] args)
        {
            Write(LogLevels.Info, message, args);
        }

        public static void Verbose(object message, params object[] args)
        {
            Write(LogLevels.Verbose, message, args);
        }

        public static void Debug(object message, params object[] args)
        {
            Write(LogLevels.Debug, message, args);
        }

        private static void Write(LogLevels level, object message, object[] args)
        {
            if ((LogLevels & level) == 0)
            {
                return;
            }

            // The arguments fill a format string. Callers also pass a finished message followed
            // by the object it concerns (Unity's message, context form); such a message may hold
            // braces of its own, and is then written as it is.
            string text = Convert.ToString(message);
            if (args != null && args.Length > 0 && text != null)
            {
                try
                {
                    text = string.Format(text, args);
                }
                catch (FormatException)
                {
                }
            }

            switch (level)
            {
                case LogLevels.Error:
                    UnityEngine.Debug.LogError(text);
                    break;
                case LogLevels.Warning:
                    UnityEngine.Debug.LogWarning(text);
                    break;
                default:
                    UnityEngine.Debug.Log(text);
                    break;
            }

            var written = Written;
            if (written != null)
            {
                written(level, text);
            }
        }
    }
}
