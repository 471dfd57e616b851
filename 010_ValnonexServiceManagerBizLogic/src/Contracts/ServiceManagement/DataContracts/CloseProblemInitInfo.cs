/*
 * Holds the options for closing a problem: the same notification, solution, attachment and
 * announcement members as the other close options, plus an error type code, a switch and category
 * for related incidents, and asset and service ids for those incidents. It holds data only, with
 * no checks between members.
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
    public class CloseProblemInitInfo
    {
        public Guid[] AttachedUserIds { get; set; }
        public bool NotifyAttachedUsers { get; set; }
        public bool NotifyRelatedUsers { get; set; }
        public Guid TicketCategory { get; set; }
        public string SolutionHtml { get; set; }
        public Guid[] InitiatorIds { get; set; }
        public Guid[] AttachmentFileIDs { get; set; }
        public bool RetireAnnouncementChecked { get; set; }
        public Guid[] RetireAnnouncements { get; set; }
        public int ErrorType { get; set; }
        public Guid RelatedIncidentCategory { get; set; }
        public bool CloseRelatedIncidents { get; set; }
        /// <summary>
        /// IsRelatedIncidents and CloseRelatedIncidents are independent bools; nothing here keeps
        /// them consistent with this array.
        /// </summary>
        public Guid[] RelatedIncidents { get; set; }
        public bool IsRelatedIncidents { get; set; }
        public Guid IncidentsAffectedAssetId { get; set; }
        public Guid IncidentsAffectedServiceId { get; set; }
    }
}
