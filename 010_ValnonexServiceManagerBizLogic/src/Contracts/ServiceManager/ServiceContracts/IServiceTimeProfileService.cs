/*
 * Declares time calculations tied to a time profile chosen by profileID: its time zone shift, its
 * working periods for one weekday, conversion of a DateTime from profile time to UTC and back, and
 * a count of working minutes between two instants.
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
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.ServiceManager.Contracts.ServiceContracts
{
    public interface IServiceTimeProfileService
    {
        TimeSpan GetProfileTimeZoneShift(Guid profileID);
        IReadOnlyList<Valnonex.ServiceManager.Contracts.DataContracts.WorkingPeriod> GetDayWorkingHours(Guid profileID, DayOfWeek dayOfWeek);
        DateTime CastProfileTimeToUtcTime(Guid profileID, DateTime profileDate);
        DateTime CastUtcTimeToProfileTime(Guid profileID, DateTime utcDate);
        /// <summary>
        /// Both bounds are given in UTC, and the result is a whole number of minutes as an int.
        /// </summary>
        int GetWorkingMinutesBetweenUtc(Guid profileID, DateTime startDateUtc, DateTime endDateUtc);
    }
}
