// Stand-in for the application platform: the logger LoggerManager hands out, writing to System.Diagnostics.Trace.
using System.Diagnostics;

namespace talnerex.SPS.Instrumentation
{
    public class TraceLog : ILog
    {
        public TraceLog(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Debug(string message) => Write("DEBUG", message);
        public void Info(string message) => Write("INFO", message);
        public void Warning(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);
        public void Error(string message, System.Exception exception) => Write("ERROR", message + " " + exception);

        private void Write(string level, string message) => Trace.WriteLine(level + " " + Name + ": " + message);
    }
}
