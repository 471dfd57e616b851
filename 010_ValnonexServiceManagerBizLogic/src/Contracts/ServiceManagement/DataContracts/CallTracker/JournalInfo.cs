/*
 * Carries one call-journal entry: the user and incident it links to, whether the call was
 * answered, and the caller's name and phone as plain strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker
{
    public class JournalInfo
    {
        /// <summary>
        /// Both ids are nullable, so an entry can exist without a linked user or incident, and
        /// readers must check HasValue before using them.
        /// </summary>
        public Guid? UserID { get; set; }
        public Guid? IncidentObjectID { get; set; }
        public bool IsCallAnswered { get; set; }
        public string UserName { get; set; }
        public string Phone { get; set; }
    }
}
