/*
 * Holds an operation's outcome like the general result types, plus its start and end times, with
 * Duration computed on each read as End minus Start. Generic subclasses add up to three data
 * values, and their constructors set status, times and data through the one-value class.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;

    public class GenericStopWatchResult : IDisposable {
        public bool Ok { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// Example: a Start of 10:00:00 and an End of 10:00:02.5 give 2.5 seconds; results built
        /// from an exception leave both times at default, so Duration is zero, and an End earlier
        /// than Start gives a negative span.
        /// </summary>
        public TimeSpan Duration => End - Start;

        public override string ToString() {
            return (Exception != null) ? Strings.Coalesce(new[] { Message, Exception.Message }) : Strings.Coalesce(new[] { Message, Ok ? "OK" : "ERROR" });
        }


#pragma warning disable IDE1006 // Naming Styles - internal method
        protected GenericStopWatchResult() { }
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Marks success and leaves Message unset.
        /// </summary>
        public GenericStopWatchResult(DateTime startTime, DateTime endTime) {
            this.Ok = true;
            this.Start = startTime;
            this.End = endTime;
        }

        /// <summary>
        /// x must not be null; a blank message takes x.Message, and Start and End stay at their
        /// default values.
        /// </summary>
        public GenericStopWatchResult(Exception x, string message = null) {
            this.Ok = false;
            this.Message = string.IsNullOrWhiteSpace(message) ? x.Message : message;
            this.Exception = x;
        }

        /// <summary>
        /// Only clears Ok; nothing is released.
        /// </summary>
        public void Dispose() {
            Ok = false; // already disposed
        }
    }
    public class GenericStopWatchResult<T1> : GenericStopWatchResult {
        public T1 Data { get; set; }

        public GenericStopWatchResult(Exception x, string message = null) : base(x, message) { }

        /// <summary>
        /// Sets every field itself through the protected parameterless base constructor instead of
        /// chaining to the times-only one.
        /// </summary>
        public GenericStopWatchResult(DateTime startTime, DateTime endTime, T1 data, string message = null) {
            this.Ok = true;
            this.Start = startTime;
            this.End = endTime;
            this.Data = data;
            this.Message = message;
        }

        public GenericStopWatchResult(bool ok, DateTime startTime, DateTime endTime, T1 data, string message = null) {
            this.Ok = ok;
            this.Start = startTime;
            this.End = endTime;
            this.Data = data;
            this.Message = message;
        }

    }

    public class GenericStopWatchResult<T1, T2> : GenericStopWatchResult<T1> {

        /// <summary>
        /// Alias over the inherited Data; both names refer to one stored value.
        /// </summary>
        [Obsolete("Please use the inherited Data property instead.")]
        public T1 Data1 { get { return Data; } set { Data = value; } }

        public T2 Data2 { get; set; }

        public GenericStopWatchResult(Exception x, string message = null) : base(x, message) { }

        public GenericStopWatchResult(DateTime startTime, DateTime endTime, T1 data1, T2 data2, string message = null) : base(startTime, endTime, data1, message) {
            this.Data2 = data2;
        }

        public GenericStopWatchResult(bool ok, DateTime startTime, DateTime endTime, T1 data1, T2 data2, string message = null) : base(ok, startTime, endTime, data1, message) {
            this.Data2 = data2;
        }
    }

    /// <summary>
    /// Adds Data3 on top of the two-value constructors, which set the status, the times and the
    /// first two values.
    /// </summary>
    public class GenericStopWatchResult<T1, T2, T3> : GenericStopWatchResult<T1, T2> {

        public T3 Data3 { get; set; }

        public GenericStopWatchResult(Exception x, string message = null) : base(x, message) { }

        public GenericStopWatchResult(DateTime startTime, DateTime endTime, T1 data1, T2 data2, T3 data3, string message = null) : base(startTime, endTime, data1, data2, message) {
            this.Data3 = data3;
        }
        public GenericStopWatchResult(bool ok, DateTime startTime, DateTime endTime, T1 data1, T2 data2, T3 data3, string message = null) : base(ok, startTime, endTime, data1, data2, message) {
            this.Data3 = data3;
        }

    }

}
