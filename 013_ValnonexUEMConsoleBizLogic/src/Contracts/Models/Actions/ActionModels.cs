using System;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.Contracts.Models.Actions
{
    /// <summary>
    /// An action on one device.
    /// </summary>
    public class ActionMetadataDevice : ActionMetadataBase
    {
        public object DeviceDetails { get; set; }
    }

    /// <summary>
    /// An action on one assignment group.
    /// </summary>
    public class ActionMetadataAssignmentGroup : ActionMetadataBase
    {
        public object GroupDetails { get; set; }
    }

    public enum UEMActionStatus
    {
        New = 0,
        Running = 1,
        Done = 2,
        Failed = 3
    }

    /// <summary>
    /// The stored record of an executed action (class UEMActionDetailsClass).
    /// </summary>
    public class ActionDetails
    {
        public Guid UEMActionDetailsId { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ActionData { get; set; }
        public Guid ActionContractId { get; set; }
        public string ActionName { get; set; }
        public int ActionStatus { get; set; }
        public bool Active { get; set; }
        public Guid? GroupActionsId { get; set; }
    }
}
