/*
 * Reports the processing state of requirements, the queue size, and whether the reconciliation
 * workflow and batch processing are running.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The processing status of licence requirements.
    /// </summary>
    public class LicenseRequirementsProcessingStatus
    {
        public ProcessingState State { get; set; }
        public int QueueSize { get; set; }
        public bool ReconciliationWfRunning { get; set; }
        public bool BatchProcessingRunning { get; set; }
    }
}
