/*
 * Gathers product figures for one software: inventory and compliance breakdowns as
 * UsageStatusRecord arrays, per-model demand summaries, integer assigned and demand counts, and
 * further figures such as requisition counts and workflow instances.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The product information of a software.
    /// </summary>
    public class SoftwareProductInfo
    {
        public string IsUsed { get; set; }
        public int AssignedCount { get; set; }
        public UsageStatusRecord[] SoftwareInventory { get; set; }
        public UsageStatusRecord[] SoftwareCompliance { get; set; }
        public int DemandCount { get; set; }
        /// <summary>
        /// These requisition figures are typed as strings, unlike the integer AssignedCount and
        /// DemandCount.
        /// </summary>
        public string PendingRequisistionCount { get; set; }
        public string PlannedRequisistionCount { get; set; }
        public string RejectedRequisitionCount { get; set; }
        public string RequestedRequisistionCount { get; set; }
        public string UnconfirmedDemands { get; set; }
        public string WorkflowInstances { get; set; }
        public string GlobalAutoSyncEnabled { get; set; }
        public string RelevantLicenseComplianceStatuses { get; set; }
        public string Compliance { get; set; }
        public LicenseModelDemandSummary[] LicenseModelsSummary { get; set; }
    }
}
