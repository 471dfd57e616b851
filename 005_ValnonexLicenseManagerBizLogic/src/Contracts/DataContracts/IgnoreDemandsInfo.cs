using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Licence demands to ignore or to reset from ignored, with the reason.
    /// </summary>
    public class IgnoreDemandsInfo
    {
        public Guid BaseDemandID { get; set; }
        public string Reason { get; set; }
    }
}
