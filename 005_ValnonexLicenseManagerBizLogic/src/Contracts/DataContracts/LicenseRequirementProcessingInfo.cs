using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The processing state of licence requirements.
    /// </summary>
    public class LicenseRequirementProcessingInfo
    {
        public string State { get; set; }
        public string Reason { get; set; }
        public int Count { get; set; }
    }
}
