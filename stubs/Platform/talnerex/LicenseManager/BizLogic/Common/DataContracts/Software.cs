// Stand-in for the application platform: the legacy licence-management engine's software.
using System;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class Software
    {
        public Guid Id { get; set; }
        public Guid ObjectId { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public int AssignedCount { get; set; }
        public int DemandCount { get; set; }
    }
}
