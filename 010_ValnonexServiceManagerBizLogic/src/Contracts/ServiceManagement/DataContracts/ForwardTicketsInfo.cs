/*
 * Forwarding request that names the tickets by object id, with single Guids named TypeId, RoleId,
 * UserId and OlaId, plus free-text comments.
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
    public class ForwardTicketsInfo
    {
        public Guid[] ObjectIds { get; set; }
        public Guid TypeId { get; set; }
        /// <summary>
        /// All four target ids are non-nullable, so an unused one is Guid.Empty, and the class does
        /// not say which combination must be set.
        /// </summary>
        public Guid RoleId { get; set; }
        public Guid UserId { get; set; }
        public Guid OlaId { get; set; }
        public string Comments { get; set; }
    }
}
