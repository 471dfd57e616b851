/*
 * Carries the data for ending a licence's maintenance: the base licence with its counts, type and
 * software, the renewal software, the reminder settings and the maintenance end date. The
 * parameterless constructor leaves everything at its default, to be filled property by property.
 * The other constructor sets only ValidationMessage, so a non-null message marks a refusal.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The outcome of ending the maintenance of a licence.
    /// </summary>
    public class EndofMaintenanceLicenseData
    {
        public Guid BaseLicense { get; set; }
        public bool IsUnlimited { get; set; }
        public int BaseLicensePurchasedCount { get; set; }
        public int BaseLicenseEntitlementCount { get; set; }
        public string BaseLicenseDescription { get; set; }
        public string BaseLicenseType { get; set; }
        public Guid BaseLicenseSoftwarePablisher { get; set; }
        public Guid BaseLicenseSoftwareObjId { get; set; }
        public string BaseLicenseSoftwareDisplayString { get; set; }
        public int Language { get; set; }
        public Guid Tenant { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid RenewalSoftware { get; set; }
        public string RenewalSoftwareName { get; set; }
        public string Description { get; set; }
        public bool SendExpirationReminder { get; set; }
        public Guid ExpirationReminderTo { get; set; }
        public int ExpirationDays { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime MaintenanceUntil { get; set; }
        public int BaseLicenseAvailableCount { get; set; }

        public EndofMaintenanceLicenseData()
        {
        }

        /// <summary>Data that holds only the reason the licence cannot end its maintenance.</summary>
        public EndofMaintenanceLicenseData(string validationMessage)
        {
            ValidationMessage = validationMessage;
        }

        public string ValidationMessage { get; set; }
    }
}
