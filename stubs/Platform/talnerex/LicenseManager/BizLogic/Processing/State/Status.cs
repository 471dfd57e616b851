// Stand-in for the application platform: the legacy licence-management engine's state of the licence requirement processing.
namespace talnerex.LicenseManager.BizLogic.Processing.State
{
    public enum Status
    {
        WaitingNext,
        Processing,
    }
}
