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
        }
    }
}
