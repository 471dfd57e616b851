using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The usage rights of a licence of an upgrade hierarchy.
    /// </summary>
    public class LicenseUpdateLicense
    {
        public Guid Id { get; set; }
        public Guid ObjectId { get; set; }
        public Guid ItemID { get; set; }
        public int PurchasedCount { get; set; }
        public bool PurchasedUnlimited { get; set; }
        public int AvaiableUsageRights { get; set; }
        public bool AvaiableUnlimited { get; set; }
        public int UnderlayUsageRights { get; set; }
    }
}
