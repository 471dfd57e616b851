/*
 * Holds the settings of one software: its Id, Guid references to its licence model, provider,
 * global software, OU, cost centre and location, flags for reporting, catalogue auto-sync, list
 * template and tenancy, and its approval mode.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A software.
    /// </summary>
    public class SoftwareInfo
    {
        public Guid Id { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid LicenseProvider { get; set; }
        public Guid GlobalSoftware { get; set; }
        public bool ReportingEnabled { get; set; }
        public bool LisAutoSyncEnabled { get; set; }
        public bool HasListTemplate { get; set; }
        public Valnonex.Contracts.LicenseManagement.ServiceContracts.SoftwareApprovalType ConfirmationMode { get; set; }
        public Guid OU { get; set; }
        public Guid CostCenter { get; set; }
        public Guid Location { get; set; }
        public bool IsTenant { get; set; }
    }
}
