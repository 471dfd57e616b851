/*
 * Carries a batch pause request for several tickets: their object IDs, a reminder date, comments,
 * an escalation switch and an int reason.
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
    public class RequestPauseTicketsInfo
    {
        /// <summary>
        /// Null until assigned. An empty array and null are different states, and the class does
        /// not merge them.
        /// </summary>
        public Guid[] ObjectIds { get; set; }
        public DateTime ReminderDate { get; set; }
        public string Comments { get; set; }
        public bool NotEscalateWhilePaused { get; set; }
        public int Reason { get; set; }
    }
}
