// Stand-in for the application platform: what users see of a background process.
using System;

namespace Valnonex.Contracts.Common
{
    public class BackgroundProcessInfo
    {
        public Guid Id { get; set; }
        public virtual string OperationName { get; set; }
        public virtual string StatusDetails { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>Null while the process runs.</summary>
        public DateTime? FinishTime { get; set; }
        public Guid InitiatedBy { get; set; }
        public BackgroundProcessType Type { get; set; }
        public bool Cancelable { get; set; }
        /// <summary>OperationName and StatusDetails are resource keys to localize.</summary>
        public bool IsLocalizable { get; set; }
        public bool IsFinished => FinishTime.HasValue;
        /// <summary>Percent done (null when unknown).</summary>
        public int? Progress { get; set; }
        /// <summary>Where a request to cancel the process goes (null: none).</summary>
        public string CancellationUrl { get; set; }
        public AsyncOperationStatus OperationStatus { get; set; }
        /// <summary>The process runs outside this server.</summary>
        public bool IsExternal { get; set; }
        /// <summary>The process's result or state data (serialized).</summary>
        public string Data { get; set; }
        /// <summary>Values for the placeholders of the status message (serialized).</summary>
        public string MessageData { get; set; }

        /// <summary>Copies the members of another process info.</summary>
        protected void CopyMembers(BackgroundProcessInfo source)
        {
            Id = source.Id;
            OperationName = source.OperationName;
            StatusDetails = source.StatusDetails;
            StartTime = source.StartTime;
            FinishTime = source.FinishTime;
            InitiatedBy = source.InitiatedBy;
            Type = source.Type;
            Cancelable = source.Cancelable;
            IsLocalizable = source.IsLocalizable;
            Progress = source.Progress;
            CancellationUrl = source.CancellationUrl;
            OperationStatus = source.OperationStatus;
            IsExternal = source.IsExternal;
            Data = source.Data;
            MessageData = source.MessageData;
        }
    }
}
