using System;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A source a SaaS application or usage was found by, with its last use.
    /// </summary>
    public class SaaSApplicationSource
    {
        public string Source { get; set; }
        public DateTime? LastUsed { get; set; }
    }
}
