using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.HostScheduler.Contracts;

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Schedule
{
    /// <summary>How often a scheduled flow runs (its values are those of the scheduler's ScheduleType for the plain kinds).</summary>
    public enum ScheduleFrequency
    {
        Once = 0,
        ByTime = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4,
        Yearly = 5
    }

    /// <summary>A monthly or yearly schedule repeats on a date or on a weekday.</summary>
    public enum ScheduleRepeatType
    {
        RepeatDate = 0,
        RepeatDay = 1
    }

    /// <summary>Which weekday of the month (first ... last).</summary>
    public enum ScheduleOrder
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4
    }

    public class ScheduleRepeatDay
    {
        public DayOfWeek? DayOfWeek { get; set; }
        public int? Month { get; set; }
        public ScheduleOrder? Ordinal { get; set; }
    }

    public class ScheduleRepeatDate
    {
        public int? Month { get; set; }
        public int? Day { get; set; }
    }

    /// <summary>The schedule trigger's inputs.</summary>
    public class Schedule
    {
        public DateTime? Start { get; set; }
        public DateTime? Last { get; set; }
        public ScheduleFrequency? Cycle { get; set; }
        public int? Interval { get; set; }
        public CycleType EndMode { get; set; }
        public int? EndAfter { get; set; }
        public ScheduleRepeatType? RepeatType { get; set; }
        public ScheduleRepeatDay RepeatDay { get; set; }
        public ScheduleRepeatDate RepeatDate { get; set; }
        public List<DayOfWeek> DaysOfWeek { get; set; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.PostReleaseActions
{
    /// <summary>What a release sets up for the flow's trigger (compliance rules, a schedule).</summary>
    public interface IPostReleaseAction
    {
        void Execute(FlowXamlInfo flowInfo, FlowDocument document);
    }
}
