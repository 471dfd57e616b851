// Stand-in for the application platform (scheduler): a schedule of kind Once.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class OnceDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.Once;
    }
}
