// Stand-in for the application platform: a logger.
namespace talnerex.SPS.Instrumentation
{
    public interface ILog : ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }
}
