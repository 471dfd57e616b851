/*
 * Definition of a queue profile: name and description, a switch for approval on unassign, single
 * Guids named OU, Location, CC, Category and Role, and an array of ManagedBy ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts.EQM
{
    public class QueueProfile
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool NeedApproveOnUnassign { get; set; }
        /// <summary>
        /// OU, Location and CC are non-nullable Guids, unlike QueueOwnership's nullable ids, so an
        /// unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid OU { get; set; }
        public Guid Location { get; set; }
        public Guid CC { get; set; }
        public Guid Category { get; set; }
        public Guid[] ManagedBy { get; set; }
        public Guid Role { get; set; }
    }
}
