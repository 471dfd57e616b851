/*
 * Holds the fields shared by ManagerTimeTrackingRecord and PersonalTimeTrackingRecord: record,
 * object, activity and user IDs, the activity type as both text and int, dates, descriptions, a
 * minute count, reported start and end, a time string and display names.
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
    public class TimeTrackingRecordBase
    {
        public Guid ID { get; set; }
        public Guid ObjectId { get; set; }
        public Guid ActivityId { get; set; }
        public Guid UserId { get; set; }
        public string ActivityType { get; set; }
        /// <summary>
        /// The string ActivityType and the int ActivityTypeValue are stored separately, so nothing
        /// keeps them in step.
        /// </summary>
        public int ActivityTypeValue { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// A float set independently of ReportedStart and ReportedEnd. The class does not derive
        /// one from the other.
        /// </summary>
        public float Minutes { get; set; }
        public DateTime ReportedStart { get; set; }
        public DateTime ReportedEnd { get; set; }
        public string ReportedTime { get; set; }
        public string DisplayName { get; set; }
        public bool ManuallyChanged { get; set; }
        public string TypeDisplayName { get; set; }
    }
}
