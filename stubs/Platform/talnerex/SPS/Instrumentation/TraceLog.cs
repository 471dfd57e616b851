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

        public void Debug(string format, params object[] args) => Write("DEBUG", string.Format(format, args));
        public void Info(string format, params object[] args) => Write("INFO", string.Format(format, args));
        public void Warning(string format, params object[] args) => Write("WARN", string.Format(format, args));

        private void Write(string level, string message) => Trace.WriteLine(level + " " + Name + ": " + message);
    }
}
