// Stand-in for the application platform: the legacy licence-management engine's catalogue (LIS) state of a software.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public enum LisState
    {
        Unused,
        Used,
        Ignored,
    }
}
