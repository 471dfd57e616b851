// Stand-in for the application platform: the logger of code that has none injected.
namespace Valnonex.Common
{
    public static class LogFactory
    {
        private static readonly ILog Logger = new TraceLogger();

        public static ILog GetLogger() => Logger;

        public static ILog GetLog() => Logger;

        public static ILog GetLog(System.Type type) => Logger;

        public static ILog GetLog(string name) => Logger;
    }
}
