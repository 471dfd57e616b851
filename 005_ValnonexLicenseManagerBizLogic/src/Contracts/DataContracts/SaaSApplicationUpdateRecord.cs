using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A change of a SaaS application.
    /// </summary>
    public class SaaSApplicationUpdateRecord
    {
        public Guid[] ObjectIDs { get; set; }
        public string SourceID { get; set; }
        public int? PortfolioType { get; set; }
        public int State { get; set; }
    }
}
