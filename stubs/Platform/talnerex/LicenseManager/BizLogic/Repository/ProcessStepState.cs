// Stand-in for the application platform: the legacy licence-management engine's state of a step of a process.
namespace talnerex.LicenseManager.BizLogic.Repository
{
    public enum ProcessStepState
    {
        Scheduled,
        InProgress,
        Finished,
        Failed,
    }
}
