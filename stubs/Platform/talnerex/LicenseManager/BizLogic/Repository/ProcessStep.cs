// Stand-in for the application platform: the legacy licence-management engine's step of a process.
using System;

namespace talnerex.LicenseManager.BizLogic.Repository
{
    public class ProcessStep
    {
        public string Name { get; set; }
        public ProcessStepState State { get; set; }
        public string CurrentOperation { get; set; }
        public Exception Error { get; set; }
        public bool IsScheduled => State == ProcessStepState.Scheduled;
        public bool IsInProgress => State == ProcessStepState.InProgress;
        public bool IsFailed => State == ProcessStepState.Failed;
    }
}
