/*
 * Carries the choices for marking a major incident: a summary, an affected service ID, two
 * visibility flags and a ServiceHealthStatus value tied to that service.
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
    public class MarkAsMajorIncidentInfo
    {
        /// <summary>
        /// VisibleInSac and IncludeAffectedServiceInSac are separate flags, and neither depends on
        /// the other within this class.
        /// </summary>
        public bool VisibleInSac { get; set; }
        public string Summary { get; set; }
        public Guid AffectedServiceID { get; set; }
        public bool IncludeAffectedServiceInSac { get; set; }
        public Valnonex.ServiceManager.Contracts.DataContracts.ServiceHealthStatus AffectedServiceHealthStatus { get; set; }
    }
}
