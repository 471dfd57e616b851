/*
 * One row of activity statistics: record id, object id, creation time, and state and type as
 * strings; ProfileStats groups these rows per profile.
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
    public class ActivityStats
    {
        public Guid Id { get; set; }
        public Guid ObjectId { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// State and Type are strings here, while ActivityTicketInfo.State is an int, so the two
        /// kinds of value need conversion before they can be compared.
        /// </summary>
        public string State { get; set; }
        public string Type { get; set; }
    }
}
