// Stand-in for the application platform: the legacy licence-management engine: shared names.
namespace talnerex.LicenseManager.BizLogic
{
    public static class Constants
    {
        /// <summary>Named mutex shared by the fingerprint import and assignment processes.</summary>
        public const string FingerprintAssignmentGlobalSyncName = @"Global\B8E0A7D3-2F5C-4C0B-9E0B-6C1D2F3A4B5C";

        /// <summary>Named mutex of the licence assignment process.</summary>
        public const string LicenseAssignmentGlobalSyncName = @"Global\3F6A1C9E-8D2B-4A7E-B1C4-5D6E7F8A9B0C";
    }
}
