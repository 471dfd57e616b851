/*
 * Carries impact, urgency and category for updating a ticket's classification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;

namespace Valnonex.ServiceManager.Contracts.DataContracts
{
    public class TicketClassificationsUpdateRequest
    {
        /// <summary>
        /// Every field is nullable, so a request can carry any subset of them, and null stays
        /// distinct from 0 or Guid.Empty.
        /// </summary>
        public int? Impact { get; set; }
        public int? Urgency { get; set; }
        public Guid? Category { get; set; }
    }
}
