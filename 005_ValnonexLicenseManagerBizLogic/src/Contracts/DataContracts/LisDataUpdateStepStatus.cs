using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A step of a catalogue (LIS) data update.
    /// </summary>
    public class LisDataUpdateStepStatus
    {
        public string Name { get; set; }
        public talnerex.LicenseManager.BizLogic.Repository.ProcessStepState? State { get; set; }
        public string Measure { get; set; }
    }
}
