/*
 * Describes one licence in detail: its text fields, type, state and counts, and the Guids of its
 * software, model, supplier, contract, owner and pool.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence with its details.
    /// </summary>
    public class DetailedLicenseInfo
    {
        public string Description { get; set; }
        public talnerex.LicenseManager.BizLogic.Common.DataContracts.LicenseType LicenseType { get; set; }
        public string Language { get; set; }
        public int PurchasedCount { get; set; }
        /// <summary>
        /// This is held as text, apart from the numeric PurchasedCount.
        /// </summary>
        public string PurchasedCountInfinite { get; set; }
        public LicenseState State { get; set; }
        public Guid Software { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid Supplier { get; set; }
        public Guid PurchaseContract { get; set; }
        public string SKU { get; set; }
        public string OrderNumber { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// The owner and pool references are plain Guids, so an unset one reads as Guid.Empty.
        /// </summary>
        public Guid OU { get; set; }
        public Guid Location { get; set; }
        public Guid CostCenter { get; set; }
        public Guid LicensePool { get; set; }
    }
}
