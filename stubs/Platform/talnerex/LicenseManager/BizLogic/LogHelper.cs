// Stand-in for the application platform: the legacy licence-management engine (its log, written through the platform logger).
using System;
using talnerex.SPS.Instrumentation;

namespace talnerex.LicenseManager.BizLogic
{
    public static class LogHelper
    {
        private static readonly ILog Logger = LoggerManager.GetLog("LicenseManager");

        /// <summary>The log with formatted messages.</summary>
        public static FormatLog Log { get; } = new FormatLog();

        public static void LogDebug(string message) => Logger.Debug(message);
        public static void LogInfo(string message) => Logger.Info(message);
        public static void LogWarning(string message) => Logger.Warning(message);
        public static void LogError(string message) => Logger.Error(message);
        public static void LogError(string message, Exception exception) => Logger.Error(message, exception);

        public static void WriteLog(string message, LogType type)
        {
            switch (type)
            {
                case LogType.Error: LogError(message); break;
                case LogType.Warning: LogWarning(message); break;
                case LogType.Debug: LogDebug(message); break;
                default: LogInfo(message); break;
            }
        }
    
        public class FormatLog
        {
            public void Error(string format, params object[] args) => LogError(string.Format(format, args));

            public void Info(string format, params object[] args) => LogInfo(string.Format(format, args));
        }
    }
}
