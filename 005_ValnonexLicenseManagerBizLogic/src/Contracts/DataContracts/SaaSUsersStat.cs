using System;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The number of users of a SaaS application in a month.
    /// </summary>
    public class SaaSUsersStat
    {
        public DateTime? Month { get; set; }
        public int UsersCount { get; set; }
    }
}
