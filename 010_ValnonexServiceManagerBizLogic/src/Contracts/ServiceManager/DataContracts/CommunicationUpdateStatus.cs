/*
 * Defines three status levels, 0 to 2, plus an alias.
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
    public enum CommunicationUpdateStatus
    {
        /// <summary>
        /// Green and Open share the value 0, so code can't tell them apart at run time, and
        /// Enum.ToString for 0 may yield either name.
        /// </summary>
        Green = 0,
        Yellow = 1,
        Red = 2,
        /// <summary>The state of a new update (the first communication of a major incident).</summary>
        Open = Green,
    }
}
