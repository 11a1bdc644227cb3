// Stand-in for UnityEngine's Debug, ILogger and LogType (Unity console; lines go to standard error).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Assert with value 1, which this enum lacks.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    /// <summary>
    /// Unity's ILogger also declares logging methods, filterLogType and logHandler; here only
    /// logEnabled.
    /// </summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    internal sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public void Log(LogType logType, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (!logEnabled)
            {
                return;
            }
            Console.Error.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
        }
    }

    public static class Debug
    {
        private static readonly Logger _logger = new Logger();

        public static ILogger unityLogger => _logger;

        public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_DEVELOPMENT_BUILD") == "1";

        internal static void Reset()
        {
            _logger.logEnabled = true;
        }

        public static void Log(object message) => _logger.Log(LogType.Log, message);

        public static void LogWarning(object message) => _logger.Log(LogType.Warning, message);

        public static void LogError(object message) => _logger.Log(LogType.Error, message);

        public static void LogException(Exception exception) => _logger.Log(LogType.Exception, exception);
    }
}
