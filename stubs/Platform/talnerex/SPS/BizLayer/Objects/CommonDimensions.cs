// Stand-in for the application platform: the global organisational unit, cost center and location objects
// (their IDs from the settings GlobalOrgUnitID, GlobalCostCenterID, GlobalLocationID; Guid.Empty when unset).
using System;
using Stubs;

namespace talnerex.SPS.BizLayer.Objects
{
    public static class CommonDimensions
    {
        public static Guid GlobalOrgUnitID => Setting("GlobalOrgUnitID");

        public static Guid GlobalCostCenterID => Setting("GlobalCostCenterID");

        public static Guid GlobalLocationID => Setting("GlobalLocationID");

        private static Guid Setting(string key) => Guid.TryParse(StubSettings.Get(key), out Guid id) ? id : Guid.Empty;
    }
}
