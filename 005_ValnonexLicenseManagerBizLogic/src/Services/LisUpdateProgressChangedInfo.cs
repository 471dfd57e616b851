using System;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// The progress of a catalogue (LIS) update.
    /// </summary>
    public class LisUpdateProgressChangedInfo
    {
        public Guid ConfigurationId { get; set; }
        public LisUpdateProgressState State { get; set; }
        public int ProgressPercentage { get; set; }
        public string Details { get; set; }
    }
}
