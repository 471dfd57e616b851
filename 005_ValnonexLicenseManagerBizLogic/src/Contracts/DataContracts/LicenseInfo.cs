/*
 * Identifies a licence together with its software, licence model, pool and owner (location, OU,
 * cost centre), its flags for inheritance by location and by OU, and the IDs of its mother
 * licences.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence as the licence views show it.
    /// </summary>
    public class LicenseInfo
    {
        public Guid Id { get; set; }
        public Guid Software { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid LicensePool { get; set; }
        public bool AllowInheritanceByLocation { get; set; }
        public bool AllowInheritanceByOu { get; set; }
        public Guid ObjectId { get; set; }
        public Guid Location { get; set; }
        public Guid OU { get; set; }
        public Guid CostCenter { get; set; }
        public Guid[] MotherLicenses { get; set; }
    }
}
