/*
 * Reports the licence monitor's workload as counts of running, completed and queued items, a
 * decimal processing speed and the text of any queue error.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Statistics of the licence monitor.
    /// </summary>
    public class MonitorStatistics
    {
        public int RunningItemsCount { get; set; }
        public int CompletedItemsCount { get; set; }
        public int QueuedItemsCount { get; set; }
        public decimal ProcessingSpeed { get; set; }
        public string QueueError { get; set; }
    }
}
