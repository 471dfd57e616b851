// Stand-in for the application platform: a workflow process working on an activity.
using System;

namespace talnerex.ServiceManager.Common
{
    public class ActivityProcessInfo
    {
        public Guid ProcessId { get; set; }
        public string WorkflowName { get; set; }
    }
}
