// Stand-in for the application platform: the logger, writing to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Valnonex.Common
{
    public class TraceLogger : ILog
    {
        public void Debug(string message) => Trace.WriteLine(message, "DEBUG");
        public void Info(string message) => Trace.WriteLine(message, "INFO");
        public void Warning(string message) => Trace.WriteLine(message, "WARN");
        public void Warning(string message, Exception exception) => Trace.WriteLine(message + ": " + exception, "WARN");
        public void Error(string message) => Trace.WriteLine(message, "ERROR");
        public void Error(string message, Exception exception) => Trace.WriteLine(message + ": " + exception, "ERROR");
        public void Error(Exception exception) => Trace.WriteLine(exception.ToString(), "ERROR");
        public void Debug(string format, params object[] args) => Debug(Format(format, args));
        public void Info(string format, params object[] args) => Info(Format(format, args));
        public void Warning(string format, params object[] args) => Warning(Format(format, args));
        public void Error(string format, params object[] args) => Error(Format(format, args));

        /// <summary>The format filled with the arguments; arguments it has no place for are appended.</summary>
        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0) return format;
            string text = string.Format(format, args);
            for (int i = 0; i < args.Length; i++)
                if (!format.Contains("{" + i)) text += " " + args[i];
            return text;
        }
    }
}
