// Stand-in for the application platform (scheduler): an activation: its tasks (engine and parameters) and schedules.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class ActivationDefinition
    {
        public ActivationDefinition(Guid activationId)
        {
            ActivationID = activationId;
        }

        public Guid ActivationID { get; }
        public string ActivationName { get; set; }
        public TaskDefinition[] Tasks { get; set; } = new TaskDefinition[0];
        public ScheduleDefinition[] Schedules { get; set; } = new ScheduleDefinition[0];
    }
}
