// Stand-in for the Unity engine's log (UnityEngine.Debug): every message goes to Debug.logger's handler,
// by default the console. Assertions are always compiled in: their arguments are always evaluated and a
// failed one is logged as LogType.Assert, without throwing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger
    {
        ILogHandler logHandler { get; set; }
    }

    class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // Writes to standard output as [Type] message; Unity sends log entries to its own log
            // and console.
            Console.WriteLine("[{0}] {1}", logType, string.Format(format, args));
        }

        public void LogException(Exception exception, Object context)
        {
            Console.WriteLine("[{0}] {1}", LogType.Exception, exception);
        }
    }

    class Logger : ILogger
    {
        public ILogHandler logHandler { get; set; }
    }

    public static class Debug
    {
        static readonly Logger s_logger = new Logger { logHandler = new ConsoleLogHandler() };

        public static ILogger logger { get { return s_logger; } }

        internal static void Reset() { s_logger.logHandler = new ConsoleLogHandler(); }

        /// <summary>
        /// A null message prints as an empty string here; Unity's logger writes Null.
        /// </summary>
        public static void Log(object message) { s_logger.logHandler.LogFormat(LogType.Log, null, "{0}", message); }
        public static void LogFormat(string format, params object[] args) { s_logger.logHandler.LogFormat(LogType.Log, null, format, args); }
        public static void LogErrorFormat(string format, params object[] args) { s_logger.logHandler.LogFormat(LogType.Error, null, format, args); }
        public static void LogException(Exception exception) { s_logger.logHandler.LogException(exception, null); }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
                s_logger.logHandler.LogFormat(LogType.Assert, null, "{0}", message);
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
                s_logger.logHandler.LogFormat(LogType.Assert, null, format, args);
        }
    }
}
