using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// An Oracle option of an instance.
    /// </summary>
    public class OracleOptionInfo
    {
        public string Summary { get; set; }
        public string RootCause { get; set; }
    }
}
