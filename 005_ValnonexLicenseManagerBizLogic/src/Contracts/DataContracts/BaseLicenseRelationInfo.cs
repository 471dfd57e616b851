using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The relation of a licence to one of its base licences.
    /// </summary>
    public class BaseLicenseRelationInfo
    {
        public Guid Id { get; set; }
        public Guid BaseLicenseId { get; set; }
        public int Count { get; set; }
        public bool BaseStillAvailable { get; set; }
        public decimal Factor { get; set; }
    }
}
