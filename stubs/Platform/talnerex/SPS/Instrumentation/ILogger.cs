// Stand-in for the application platform: the logger interface the modules log through.
using System;

namespace talnerex.SPS.Instrumentation
{
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}
