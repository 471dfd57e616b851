// Stand-in for the application platform: the legacy licence-management engine's record of a run of a process.
using System;

namespace talnerex.LicenseManager.BizLogic.Repository
{
    public class ProcessInfo
    {
        public ProcessStepCollection Steps { get; } = new ProcessStepCollection();
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
    }
}
