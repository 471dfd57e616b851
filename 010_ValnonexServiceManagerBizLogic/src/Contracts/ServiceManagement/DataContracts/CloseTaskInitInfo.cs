/*
 * Holds the options for closing a task: notifications, solution HTML, initiators and attachments,
 * plus the object ids of incidents, problems and changes listed for automatic closing alongside
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    public class CloseTaskInitInfo
    {
        public Guid[] AttachedUserIds { get; set; }
        public bool NotifyAttachedUsers { get; set; }
        public bool NotifyRelatedUsers { get; set; }
        public Guid TicketCategory { get; set; }
        public string SolutionHtml { get; set; }
        public Guid[] InitiatorIds { get; set; }
        public Guid[] AttachmentFileIDs { get; set; }
        /// <summary>
        /// Each ticket kind has its own array rather than sharing one mixed list, and each array
        /// starts as null when unset.
        /// </summary>
        public Guid[] AutoClosedIncidentObjIDs { get; set; }
        public Guid[] AutoClosedProblemObjIDs { get; set; }
        public Guid[] AutoClosedChangeObjIDs { get; set; }
    }
}
