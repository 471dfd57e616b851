// Stand-in for the application platform: the closing of one task.
using System;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public class TaskCloseInfo
    {
        public Guid Id { get; set; }
        public TaskClosingReasons ClosingReason { get; set; }
        public string SolutionHTML { get; set; }
    }
}
