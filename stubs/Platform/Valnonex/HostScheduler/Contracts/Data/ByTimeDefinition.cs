// Stand-in for the application platform (scheduler): a schedule of kind ByTime.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class ByTimeDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.ByTime;

        public int MinutesPeriod { get; set; }
    }
}
