using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// How to run a catalogue (LIS) update.
    /// </summary>
    public class RunLisUpdateParameters
    {
        public bool DownloadFullPack { get; set; }
        public bool NoDownload { get; set; }
        public bool SendFingerprints { get; set; }
        public bool SendLicenses { get; set; }
    }
}
