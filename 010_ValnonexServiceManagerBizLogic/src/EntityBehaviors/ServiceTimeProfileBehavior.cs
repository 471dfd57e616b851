/*
 * Converts working-time fragments between a stored form (weekday number plus start and end
 * minutes) and date-time strings on a fixed week, and normalises them before saving: spans ending
 * past one day are split into per-day fragments, and fragments with neither start nor end are
 * removed. After saving, the profile's escalation cache entry is refreshed.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    using Valnonex.ServiceManager.BizLogic.Entities;
    using Valnonex.DataLayer.Persistence.Json.Transformation;
    using System;
    using Valnonex.Persistence;
    using System.Collections.Generic;
    using Valnonex.Persistence.Contracts;
    using Newtonsoft.Json.Linq;
    using static talnerex.ServiceManager.BizLogic.EscalationManager;
    using System.Linq;
    using Valnonex.BizLogic.Common.UserProfile;

    public class ServiceTimeProfileBehavior : GenericEntityBehavior<ServiceTimeProfileRecord>
    {
        private const int MinutesInDay = 1440;

        public override void InitTransformations(IList<IRecordTransformation> transformations)
        {
            base.InitTransformations(transformations);

            // time zoning issues caused by time data represented as DateTime instead of TimeSpan
            // use specific date to distinguish weekdays
            var baseDate = new DateTime(1970, 1, 4);
            // Read once when the transformations are built, so the culture of the current user's
            // console language at that moment decides where Sunday falls for every later
            // conversion.
            var isMondayFirst = UserProfileManager.Instance.GetUserProfile().ConsoleLanguage.Culture.DateTimeFormat.FirstDayOfWeek == DayOfWeek.Monday;
            // The first delegate turns weekday and minute offsets into sortable "s" format strings
            // on the week starting 1970-01-04, a Sunday; records missing any of the three values
            // are left untouched.
            transformations.Add(new BaseFragmentTransformation("SLMConfigClassBase",
                obj =>
                {
                    if (string.IsNullOrEmpty(obj["WeekDayNumber"]?.ToString()) || string.IsNullOrEmpty(obj["StartTime"]?.ToString()) || string.IsNullOrEmpty(obj["EndTime"]?.ToString())) return;

                    var weekday = (int)obj["WeekDayNumber"];
                    // For Monday-first cultures Sunday moves to day 7 (1970-01-11), so it sorts
                    // after Saturday rather than before Monday.
                    if (weekday == 0 && isMondayFirst) weekday = 7;

                    var startTime = (int)obj["StartTime"];
                    var endTime = (int)obj["EndTime"];
                    obj["StartTime"] = baseDate.AddDays(weekday).AddMinutes(startTime).ToString("s");
                    obj["EndTime"] = baseDate.AddDays(weekday).AddMinutes(endTime).ToString("s");
                },
                obj =>
                {
                    if (string.IsNullOrEmpty(obj["StartTime"]?.ToString()) || string.IsNullOrEmpty(obj["EndTime"]?.ToString())) return;

                    // The second delegate reverses this, turning offsets from the base date back
                    // into weekday and minutes; only the presence of start and end is checked.
                    var startTimeSpan = DateTime.Parse(obj["StartTime"].ToString()).Subtract(baseDate);
                    var endTimeSpan = DateTime.Parse(obj["EndTime"].ToString()).Subtract(baseDate);
                    // Modulo 7 maps the Monday-first Sunday (day 7) back to 0, keeping
                    // WeekDayNumber in 0..6 as DayOfWeek expects.
                    var weekday = startTimeSpan.Days % 7;

                    obj["WeekDayNumber"] = weekday;
                    obj["StartTime"] = startTimeSpan.Minutes + startTimeSpan.Hours * 60;
                    // Days past the start day add whole days, so 1970-01-05T22:00 to
                    // 1970-01-06T02:00 yields StartTime 1320 and EndTime 120 + 1440 = 1560, which
                    // OnSaving then splits.
                    obj["EndTime"] = endTimeSpan.Minutes + endTimeSpan.Hours * 60 + (endTimeSpan.Days - startTimeSpan.Days) * MinutesInDay;
                    obj["Weekday"] = ((DayOfWeek)weekday).ToString();
                }));
        }

        public override void OnSaving(ServiceTimeProfileRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            // Service time calculation is based on minutes. Only split if end time is after one day.
            foreach (var fragment in dbRecord.WorkingTimes.Where(t => !t.IsDeleted && t.EndTime > MinutesInDay))
            {
                SplitTimeByDays(dbRecord, fragment);
            }

            // remove empty fragments
            foreach (var fragment in dbRecord.WorkingTimes.Where(t => !t.IsDeleted && !t.EndTime.HasValue && !t.StartTime.HasValue))
            {
                dbRecord.WorkingTimes.RemoveFragment(fragment.Id);
            }
        }

        public override void OnSaved(ServiceTimeProfileRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);

            EscalationManagerCache.Instance.UpdateServiceTimeProfileCachedItem(dbRecord.Id);
        }

        private static void SplitTimeByDays(ServiceTimeProfileRecord dbRecord, WorkingTimeConfigFragment fragment)
        {
            // Example: WeekDayNumber 6 with EndTime 3000 leaves 1560, so the loop adds a full
            // Sunday (0) fragment and leaves 120. The final fragment then covers Monday 0–120, and
            // the original fragment ends at 1440. A remainder of exactly 1440 skips the loop and
            // becomes one full-day final fragment.
            var remainingTimeToSplit = fragment.EndTime - MinutesInDay;
            var day = fragment.WeekDayNumber ?? 0;
            while (remainingTimeToSplit > MinutesInDay)
            {
                day = (day + 1) % 7;

                var nextDayFragment = dbRecord.WorkingTimes.CreateFragment();
                nextDayFragment.StartTime = 0;
                nextDayFragment.EndTime = MinutesInDay;
                // The day number wraps, so a span starting Saturday continues on Sunday (0).
                nextDayFragment.Weekday = ((DayOfWeek)day).ToString();
                nextDayFragment.WeekDayNumber = day;

                remainingTimeToSplit -= MinutesInDay;
            }

            day = (day + 1) % 7;
            var finalDayFragment = dbRecord.WorkingTimes.CreateFragment();
            finalDayFragment.StartTime = 0;
            // could still be lag minutes left after last full day split
            finalDayFragment.EndTime = remainingTimeToSplit;
            finalDayFragment.Weekday = ((DayOfWeek)day).ToString();
            finalDayFragment.WeekDayNumber = day;

            fragment.EndTime = MinutesInDay;
        }
    }
}
