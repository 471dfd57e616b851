using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Statistics of a licence-management process.
    /// </summary>
    public class ProcessStatistics
    {
        public List<ProcessItem> Details { get; set; } = new List<ProcessItem>();
    }
}
