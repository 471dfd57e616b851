// Stand-in for the application platform: the legacy licence-management engine's kinds of licence.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public enum LicenseType
    {
        NoLicense,
        Full,
        Update,
    }
}
