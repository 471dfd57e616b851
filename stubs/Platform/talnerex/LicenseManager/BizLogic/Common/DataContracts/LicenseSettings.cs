// Stand-in for the application platform: the legacy licence-management engine: the settings flags of a licence (maintenance fragment Settings).
using System;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    [Flags]
    public enum LicenseSettings
    {
        SubscriptionActive = 1,
        MaintenanceActive = 2,
    }
}
