using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The state of the catalogue (LIS) data update.
    /// </summary>
    public class LisDataUpdateStatus
    {
        public DateTime LastUpdateDate { get; set; }
        public LisDataUpdateStepStatus[] StepStatuses { get; set; }
    }
}
