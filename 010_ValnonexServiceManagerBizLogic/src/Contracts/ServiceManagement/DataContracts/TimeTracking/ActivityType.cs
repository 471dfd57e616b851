/*
 * Enumerates kinds of tracked time activity, with explicit values 0 to 6.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking
{
    public enum ActivityType
    {
        /// <summary>
        /// Any ActivityType field left unset reads as Others. TimeTrackingRecordBase keeps an int
        /// ActivityTypeValue beside a string ActivityType, and TrackTimeTicketsInfo.ActivityType is
        /// also an int.
        /// </summary>
        Others = 0,
        ReadingTicketDetails = 1,
        IdentifyResolutions = 2,
        AssignTickets = 3,
        TicketsClosure = 4,
        LogIncomingTickets = 5,
        CreatingTasks = 6,
    }
}
