/*
 * Holds a working period as int start and end values.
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
    public class WorkingPeriod
    {
        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one. It copies both values
        /// as given, with no range or order check.
        /// </summary>
        public WorkingPeriod(int startTime, int endTime) { StartTime = startTime; EndTime = endTime; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }
}
