/*
 * Holds one communication entry with creation date, message, traffic-light status and per-culture
 * variants.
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
    public class CommunicationInfoDetails
    {
        public Guid ID { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Message { get; set; }
        public CommunicationUpdateStatus Status { get; set; }
        /// <summary>
        /// Keyed by string, so each key maps to at most one CommunicationInfoCulture. The key
        /// format is not fixed here.
        /// </summary>
        public Dictionary<string, CommunicationInfoCulture> Cultures { get; set; }
    }
}
