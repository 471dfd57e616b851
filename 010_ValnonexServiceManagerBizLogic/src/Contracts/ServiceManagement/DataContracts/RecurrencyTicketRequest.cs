/*
 * Describes a recurring ticket schedule: start and end dates, cycle limits, a ScheduleTypes kind,
 * plus day, week and month fields. Every field is set independently, and nothing here enforces
 * which fields apply to which ScheduleType.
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
    public class RecurrencyTicketRequest
    {
        public Guid ObjectID { get; set; }
        public bool Disabled { get; set; }
        /// <summary>
        /// An unset DateTime is DateTime.MinValue, so StartFrom and EndAfter hold that value unless
        /// assigned.
        /// </summary>
        public DateTime StartFrom { get; set; }
        public int CycleLimit { get; set; }
        public DateTime EndAfter { get; set; }
        public int MaxCycle { get; set; }
        /// <summary>
        /// Unassigned, this is Daily, the enum's 0 member.
        /// </summary>
        public ScheduleTypes ScheduleType { get; set; }
        public int DaysPeriod { get; set; }
        public DaysMasks WeekMask { get; set; }
        public bool IsDay { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthPeriod { get; set; }
        public int DayNumber { get; set; }
        public int ActivationDay { get; set; }
        public int NumberOfMonth { get; set; }
    }
}
