// Stand-in for the application platform: hands out loggers by name or type.
using System;

namespace talnerex.SPS.Instrumentation
{
    public static class LoggerManager
    {
        public static ILog GetLogger(Type type) => new TraceLog(type.FullName);

        public static ILog GetLog() => new TraceLog("Default");

        public static ILog GetLog(Type type) => new TraceLog(type.FullName);

        public static ILog GetLog(string name) => new TraceLog(name);
    }
}
