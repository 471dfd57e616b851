// Stand-in for the application platform: the legacy licence-management engine's details of a kind of licence.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class LicenseTypeDetails
    {
        public LicenseType Type { get; set; }
        /// <summary>Whether a licence of this kind needs a base licence (an update does).</summary>
        public bool RequiresBaseLicense { get; set; }
        /// <summary>Whether the kind is a maintenance of another licence (none of the kinds here is).</summary>
        public bool IsMaintenance { get; set; }
    }
}
