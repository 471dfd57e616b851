/*
 * Holds the request for a licence transfer: the licences and their parents by ID, a quantity, the
 * target pool, a cost centre, OU and location each paired with an override flag, and the
 * base-licence and mode settings.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Licences to transfer and where to.
    /// </summary>
    public class TransferLicenseParameters
    {
        public Guid CostCenter { get; set; }
        public Guid OU { get; set; }
        public Guid Location { get; set; }
        public bool OverrideCostCenter { get; set; }
        public bool OverrideOU { get; set; }
        public bool OverrideLocation { get; set; }
        public int Quantity { get; set; }
        public Guid[] ParentLicenses { get; set; }
        public Guid[] LicenseObjIds { get; set; }
        public Guid LicensePool { get; set; }
        public bool TransferBaseLicenses { get; set; }
        public string TransferLicensesMode { get; set; }
    }
}
