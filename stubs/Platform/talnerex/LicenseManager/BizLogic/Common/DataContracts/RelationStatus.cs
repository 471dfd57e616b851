// Stand-in for the application platform: the legacy licence-management engine's state of a relation change.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public enum RelationStatus
    {
        Unchanged,
        Added,
        Removed,
    }
}
