/*
 * Collects the ticket attributes bundled for Sla purposes: type, user, creation date, category,
 * priority, impact, urgency, asset and service. Each is a plain settable property.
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
    public class TicketInfoForSla
    {
        public TicketType TicketType { get; set; }
        public Guid User { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid Category { get; set; }
        /// <summary>
        /// Priority, Impact and Urgency are raw ints with no derivation between them here, and each
        /// defaults to 0.
        /// </summary>
        public int Priority { get; set; }
        public int Impact { get; set; }
        public int Urgency { get; set; }
        public Guid Asset { get; set; }
        public Guid Service { get; set; }
    }
}
