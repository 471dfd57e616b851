using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A figure of a licence-management process.
    /// </summary>
    public class ProcessItem
    {
        public string Caption { get; set; }
        public string Value { get; set; }
    }
}
