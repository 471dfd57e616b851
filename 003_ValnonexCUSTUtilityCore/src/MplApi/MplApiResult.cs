/*
 * Envelopes API responses with a status, message, exception text and payload; MplApiResult
 * specialises the payload to an array and adds paging figures. The status lives in the protected
 * _statusCode field. It is exposed as the enum ResultStatusCode, which neither serializer writes,
 * and as the int StatusValue, which is serialized. Constructors choose the status: Ok for the
 * parameterless and data constructors, NotAllowed for an exception, and the caller's value
 * otherwise.
 */
namespace Valnonex.CUSTUtility.Core.MplApi
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    [DataContract]
    public class MplApiSingleResult<T>
    {
        public MplApiSingleResult()
        {
            _statusCode = MplApiResultStatus.Ok;
        }

        public MplApiSingleResult(MplApiResultStatus statusCode, String message)
        {
            _statusCode = statusCode;
            Message = message;
        }

        /// <summary>
        /// A null exception still yields NotAllowed, with ExceptionMessage null; the message comes
        /// from Strings.CoalesceW over the given text and the exception's message.
        /// </summary>
        public MplApiSingleResult(Exception exception, string message = null)
        {
            _statusCode  = MplApiResultStatus.NotAllowed;
            this.Message = Strings.CoalesceW(message, exception?.Message);
            ExceptionMessage = exception?.ToString();
        }

        public MplApiSingleResult(T data, string message = null)
        {
            _statusCode = MplApiResultStatus.Ok;
            this.Message = message;
            Data = data;
        }

        [DataMember(Name = "StatusValue", Order = 00), DisplayName("Status-Value"), Browsable(true)]
        public int StatusValue { get { return (int)_statusCode; } set { _statusCode = (MplApiResultStatus)value; } }

        [IgnoreDataMember(), XmlIgnore()]
        public MplApiResultStatus ResultStatusCode { get { return _statusCode; } set { _statusCode = value; } }

        protected MplApiResultStatus _statusCode = MplApiResultStatus.Ok;

        [DataMember(Name = "Message", Order = 05), DisplayName("Status-Message"), Browsable(true)]
        public String Message { get; set; }

        [DataMember(Name = "ExceptionMessage", Order = 10), DisplayName("Status-Exception"), Browsable(true)]
        public String ExceptionMessage { get; set; }

        [DataMember(Name = "Data", Order = 100), DisplayName("Payload Data"), Browsable(true)]
        public T Data { get; set; }
    }

    [Serializable, DataContract()]
    public class MplApiResult<T> : MplApiSingleResult<T[]>
    {
        /// <summary>
        /// Leaves Data null and TotalCount, Offset and Limit at 0, whereas the data constructors
        /// mark a missing Offset or Limit as -1.
        /// </summary>
        public MplApiResult() { }

        public MplApiResult(MplApiResultStatus statusCode, String message) : base(statusCode, message) { }

        /// <summary>
        /// Does not chain to the base exception constructor; the implicit base call first sets Ok,
        /// and these lines then set the same fields the base version would.
        /// </summary>
        public MplApiResult(Exception exception, string message = null)
        {
            _statusCode  = MplApiResultStatus.NotAllowed;
            this.Message = Strings.CoalesceW(message, exception?.Message);
            ExceptionMessage = exception?.ToString();
        }

        public MplApiResult(T data, string message = null, long totalCount = 0, long? offset = null, long? limit = null)
        {
            _statusCode  = MplApiResultStatus.Ok;
            this.Message = message;
            // A null item yields an empty array rather than an array holding null.
            Data         = data == null ? new T[0] : new[] { data };
            // TotalCount never falls below the number of items sent: with 10 items, a totalCount
            // of 0 or 3 gives 10, while 250 stays 250.
            TotalCount   = Math.Max(Data.Length, totalCount);
            Offset       = offset ?? -1;
            Limit        = limit  ?? -1;
        }

        public MplApiResult(IEnumerable<T> data, string message = null, long totalCount = 0, long? offset = null, long? limit = null)
        {
            _statusCode  = MplApiResultStatus.Ok;
            this.Message = message;
            // ToArray copies the sequence once, so later changes to the source collection do not
            // reach Data.
            Data         = data == null ? new T[0] : data.ToArray();
            TotalCount   = Math.Max(Data.Length, totalCount);
            Offset       = offset ?? -1;
            Limit        = limit  ?? -1;
        }

        /// <summary>The total count of all matched items on the server</summary>
        [DataMember(Name = "TotalCount", Order = 20), DisplayName("Total Count"), Browsable(true)]
        public long TotalCount { get; set; }

        /// <summary>The offset used to query the page</summary>
        [DataMember(Name = "Offset", Order = 25), DisplayName("Query Offset"), Browsable(true)]
        public long Offset { get; set; }

        /// <summary>The limit used to query the transmitted page</summary>
        [DataMember(Name = "Limit", Order = 30), DisplayName("Query Limit"), Browsable(true)]
        public long Limit { get; set; }
    }
}
