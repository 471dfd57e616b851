// Stand-in for the application platform: a service time profile of the escalation calendar (working hours per weekday and a time zone shift).
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.ServiceManager.BizLogic
{
    public partial class EscalationManager
    {
        /// <summary>
        /// Working periods by weekday (0 = Sunday, minutes after midnight, profile time) and the shift of the
        /// profile's time zone from UTC.
        /// </summary>
        public class ServiceTimeProfile
        {
            private readonly Dictionary<DayOfWeek, List<WorkingPeriod>> _hours;

            public ServiceTimeProfile(Guid id, TimeSpan timeZoneShift, IEnumerable<KeyValuePair<DayOfWeek, WorkingPeriod>> periods)
            {
                Id = id;
                TimeZoneShift = timeZoneShift;
                _hours = periods.GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Select(p => p.Value).OrderBy(p => p.StartTime).ToList());
            }

            public Guid Id { get; }
            public TimeSpan TimeZoneShift { get; }

            public IReadOnlyList<WorkingPeriod> GetWorkingHours(DayOfWeek dayOfWeek) =>
                _hours.TryGetValue(dayOfWeek, out List<WorkingPeriod> periods) ? periods : new List<WorkingPeriod>();

            public DateTime CastProfileTimeToUtcTime(DateTime profileDate) => DateTime.SpecifyKind(profileDate - TimeZoneShift, DateTimeKind.Utc);

            public DateTime CastUtcTimeToProfileTime(DateTime utcDate) => DateTime.SpecifyKind(utcDate + TimeZoneShift, DateTimeKind.Unspecified);

            /// <summary>The minutes of working periods between the two UTC times.</summary>
            public int GetWorkingMinutesBetweenUtc(DateTime startDateUtc, DateTime endDateUtc)
            {
                DateTime start = CastUtcTimeToProfileTime(startDateUtc), end = CastUtcTimeToProfileTime(endDateUtc);
                double minutes = 0;
                for (DateTime day = start.Date; day < end; day = day.AddDays(1))
                {
                    foreach (WorkingPeriod period in GetWorkingHours(day.DayOfWeek))
                    {
                        DateTime from = day.AddMinutes(period.StartTime), to = day.AddMinutes(period.EndTime);
                        if (from < start) from = start;
                        if (to > end) to = end;
                        if (to > from) minutes += (to - from).TotalMinutes;
                    }
                }
                return (int)minutes;
            }
        }
    }
}
