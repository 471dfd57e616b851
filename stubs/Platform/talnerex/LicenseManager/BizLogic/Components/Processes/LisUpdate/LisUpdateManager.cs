// Stand-in for the application platform: the legacy licence-management engine: the catalogue (LIS) update.
namespace talnerex.LicenseManager.BizLogic.Components.Processes.LisUpdate
{
    public class LisUpdateManager
    {
        /// <summary>Named mutex held while a catalogue update runs.</summary>
        public const string SyncName = @"Global\5E1F6C2A-7B3D-4E8F-9A0B-1C2D3E4F5A6B";
    }
}
