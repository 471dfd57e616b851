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
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warning(string format, params object[] args);
    }
}
