/*
 * Describes one service's health row: identity, name, image, int type, status, last update time
 * and the subscription flag.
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
    public class ServiceHealthInfo
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Type is a plain int, not an enum.
        /// </summary>
        public int Type { get; set; }
        public ServiceHealthStatus Status { get; set; }
        /// <summary>
        /// A DateTime; nothing here states its time zone.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        public bool Subscribed { get; set; }
    }
}
