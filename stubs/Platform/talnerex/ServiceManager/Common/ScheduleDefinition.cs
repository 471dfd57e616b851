// Stand-in for the application platform: a recurring schedule of tasks and tickets, stored in a PLBEActivationClassSchedule row.
using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace talnerex.ServiceManager.Common
{
    /// <summary>
    /// The row's columns Name, Disabled, StartFrom, CycleLimit, MaxCycle, EndAfter, CurrentCycle and ScheduleType
    /// hold the common values; the pattern of the kind is kept as JSON in Definition.
    /// </summary>
    public abstract class ScheduleDefinition
    {
        public string Name { get; set; }
        public bool IsDisabled { get; set; }
        public DateTime StartFrom { get; set; }
        public CycleType CycleLimit { get; set; }
        public int MaxCycle { get; set; }
        public int CurrentCycle { get; set; }
        public DateTime EndAfter { get; set; }

        [JsonIgnore]
        public abstract ScheduleType Type { get; }

        public static ScheduleDefinition Create(ScheduleType type)
        {
            switch (type)
            {
                case ScheduleType.Weekly: return new WeeklyDefinition();
                case ScheduleType.Monthly: return new MonthlyDayDefinition();
                case ScheduleType.MonthlyByWeek: return new MonthlyWeekDefinition();
                case ScheduleType.Yearly: return new YearlyDayDefinition();
                case ScheduleType.YearlyByWeek: return new YearlyWeekDefinition();
                default: return new DailyDefinition();
            }
        }

        public static ScheduleDefinition Load(DataRow row)
        {
            ScheduleDefinition definition = Create((ScheduleType)Convert.ToInt32(Value(row, "ScheduleType") ?? 0));
            if (Value(row, "Definition") is string json && json.Length > 0)
                JsonConvert.PopulateObject(json, definition);
            definition.Name = Value(row, "Name") as string;
            definition.IsDisabled = Convert.ToBoolean(Value(row, "Disabled") ?? false);
            definition.StartFrom = Value(row, "StartFrom") is DateTime start ? start : DateTime.MinValue;
            definition.CycleLimit = (CycleType)Convert.ToInt32(Value(row, "CycleLimit") ?? 0);
            definition.MaxCycle = Convert.ToInt32(Value(row, "MaxCycle") ?? 0);
            definition.CurrentCycle = Convert.ToInt32(Value(row, "CurrentCycle") ?? 0);
            definition.EndAfter = Value(row, "EndAfter") is DateTime end ? end : DateTime.MaxValue;
            return definition;
        }

        public void Store(DataRow row)
        {
            Set(row, "ScheduleType", (int)Type);
            Set(row, "Definition", JsonConvert.SerializeObject(this));
            Set(row, "Name", Name);
            Set(row, "Disabled", IsDisabled);
            Set(row, "StartFrom", StartFrom);
            Set(row, "CycleLimit", (int)CycleLimit);
            Set(row, "MaxCycle", MaxCycle);
            Set(row, "CurrentCycle", CurrentCycle);
            Set(row, "EndAfter", EndAfter == DateTime.MinValue ? (object)DBNull.Value : EndAfter);
        }

        /// <summary>The first time of the pattern after the given time (the time of day is kept).</summary>
        public DateTime GetNextTime(DateTime after)
        {
            DateTime candidate = after.AddDays(1);
            for (int i = 0; i < 366 * 8; i++, candidate = candidate.AddDays(1))
                if (Matches(candidate)) return candidate;
            return DateTime.MaxValue;
        }

        protected abstract bool Matches(DateTime day);

        protected int DaysFromStart(DateTime day) => (int)(day.Date - (StartFrom == DateTime.MinValue ? day.Date : StartFrom.Date)).TotalDays;

        protected int MonthsFromStart(DateTime day) => StartFrom == DateTime.MinValue ? 0 : (day.Year - StartFrom.Year) * 12 + day.Month - StartFrom.Month;

        protected static bool IsNthWeekday(DateTime day, GenericNumber number, GenericDay weekday)
        {
            if ((int)day.DayOfWeek != (int)weekday) return false;
            return number == GenericNumber.Last ? day.AddDays(7).Month != day.Month : (day.Day - 1) / 7 + 1 == (int)number;
        }

        private static object Value(DataRow row, string column) =>
            row.Table.Columns.Contains(column) && !(row[column] is DBNull) ? row[column] : null;

        private static void Set(DataRow row, string column, object value)
        {
            if (row.Table.Columns.Contains(column)) row[column] = value ?? DBNull.Value;
        }
    }
}
