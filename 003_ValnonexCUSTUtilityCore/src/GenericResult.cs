/*
 * Carries the outcome of an operation: an Ok flag, a message, an optional exception and debug
 * text, with generic subclasses adding up to three data values. Derived constructors pass through
 * the base chain, so the one-value class sets Ok, Data, Message and Exception, and the two- and
 * three-value classes only add Data2 and Data3. A prior result can lend its status to new data,
 * and the one-value class converts implicitly to its Data.
 */
namespace Valnonex.CUSTUtility.Core {

    using System;

    public class GenericResult : IDisposable {
        public bool Ok { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string DebugInfo { get; set; }

        /// <summary>
        /// Strings.Coalesce chooses from the message first, then the exception text when there is
        /// one, otherwise "OK" or "ERROR" from the flag.
        /// </summary>
        public override string ToString() {
            return (Exception != null) ? Strings.Coalesce(new[] { Message, Exception.Message }) : Strings.Coalesce(new[] { Message, Ok ? "OK" : "ERROR" });
        }


#pragma warning disable IDE1006 // Naming Styles - internal method
        protected GenericResult() { }
#pragma warning restore IDE1006 // Naming Styles

        // for completeness
        public GenericResult(bool ok, string message = null) {
            this.Ok = ok;
            this.Message = message;
        }

        /// <summary>
        /// Creates an ok result by default.
        /// </summary>
        /// <param name="message"></param>
        [Obsolete("Please use another overloaded method.", true)]
        public GenericResult(string message = null) {
            this.Ok = true; // ok is default
            this.Message = message;
        }

        /// <summary>
        /// x must not be null; a null, empty or whitespace message is replaced by x.Message.
        /// </summary>
        public GenericResult(Exception x, string message = null) {
            this.Ok = false;
            this.Message = string.IsNullOrWhiteSpace(message) ? x.Message : message;
            this.Exception = x;
        }

        /// <summary>
        /// Only clears Ok; nothing is released and the object can still be read.
        /// </summary>
        public void Dispose() {
            Ok = false; // already disposed
        }
    }

    public class GenericResult<T1>: GenericResult {

        /// <summary>
        /// Lets a result be assigned straight to a T1 variable; the result itself must not be null.
        /// </summary>
        public static implicit operator T1(GenericResult<T1> result) {
            return result.Data;
        }

        public virtual T1 Data { get; set; }

        public GenericResult(Exception x, string message = null) : base(x, message) { }

        /// <summary>
        /// Creates an ok result by default.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="message"></param>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        public GenericResult(T1 data, string message = null) {
            // The priority attribute above makes calls that fit both this and the exception
            // constructor, such as with T1 = Exception, bind here, storing the exception as Data
            // with Ok true.
            this.Ok = true;
            this.Data = data;
            this.Message = message;
        }

        /// <summary>
        /// Unlike the two-argument exception constructor, Message is kept exactly as passed, even
        /// when null; ToString still falls back to the exception text.
        /// </summary>
        public GenericResult(Exception x, T1 data, string message = null) {
            this.Ok = false;
            this.Data = data;
            this.Message = message;
            this.Exception = x;
        }

        /// <summary>
        /// Provide explicit control over the <see cref="Ok"/> property.
        /// </summary>
        /// <param name="ok"></param>
        /// <param name="data"></param>
        /// <param name="message"></param>
        public GenericResult(bool ok, T1 data, string message = null) {
            this.Ok = ok;
            this.Data = data;
            this.Message = message;
        }

        /// <summary>
        /// Copies Ok, Message and Exception from priorResult, which must not be null; DebugInfo is
        /// not carried over.
        /// </summary>
        public GenericResult(T1 data, GenericResult priorResult) {
            this.Ok = priorResult.Ok;
            this.Data = data;
            this.Message = priorResult.Message;
            this.Exception = priorResult.Exception;
        }
    }

    public class GenericResult<T1, T2> : GenericResult<T1> {

        /// <summary>
        /// Reads and writes the inherited Data, so both names hold the same first value.
        /// </summary>
        [Obsolete("Please use the inherited Data property instead.")]
        public virtual T1 Data1 { get { return Data; } set { Data = value; } }

        public virtual T2 Data2 { get; set; }

        public GenericResult(Exception x, string message = null) : base(x, message) { }

        /// <summary>
        /// Creates an ok result by default.
        /// </summary>
        /// <param name="message"></param>
        public GenericResult(T1 data1, T2 data2, string message = null) : base(data1, message) {
            this.Data2 = data2;
        }

        public GenericResult(Exception x, T1 data1, T2 data2, string message = null) : base(x, data1, message) {
            this.Data2 = data2;
        }

        /// <summary>
        /// Provide explicit control over the <see cref="Ok"/> property.
        /// </summary>
        /// <param name="ok"></param>
        /// <param name="message"></param>
        public GenericResult(bool ok, T1 data1, T2 data2, string message = null) : base(ok, data1, message) {
            this.Data2 = data2;
        }

        /// <summary>
        /// Status comes from priorResult through the one-value copy constructor; only Data2 is set
        /// here.
        /// </summary>
        public GenericResult(T1 data1, T2 data2, GenericResult priorResult) : base(data1, priorResult) {
            this.Data2 = data2;
        }
    }

    /// <summary>
    /// Adds Data3; every constructor leaves the status and the first two values to the two-value
    /// class.
    /// </summary>
    public class GenericResult<T1, T2, T3> : GenericResult<T1, T2> {

        public virtual T3 Data3 { get; set; }

        public GenericResult(Exception x, string message = null) : base(x, message) { }

        /// <summary>
        /// Creates an ok result by default.
        /// </summary>
        /// <param name="message"></param>
        public GenericResult(T1 data1, T2 data2, T3 data3, string message = null) : base(data1, data2, message) {
            this.Data3 = data3;
        }
        public GenericResult(Exception x, T1 data1, T2 data2, T3 data3, string message = null) : base(x, data1, data2, message) {
            this.Data3 = data3;
        }

        /// <summary>
        /// Provide explicit control over the <see cref="Ok"/> property.
        /// </summary>
        /// <param name="ok"></param>
        /// <param name="message"></param>
        public GenericResult(bool ok, T1 data1, T2 data2, T3 data3, string message = null) : base(ok, data1, data2, message) {
            this.Data3 = data3;
        }

        public GenericResult(T1 data1, T2 data2, T3 data3, GenericResult priorResult) : base(data1, data2, priorResult) {
            this.Data3 = data3;
        }

    }
}
