/*
 * Sums up one licence model's demand as missing, licensed, required, available and unused counts,
 * with a flag for unlimited licences.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The demands of a licence model.
    /// </summary>
    public class LicenseModelDemandSummary
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Missing { get; set; }
        public int Licensed { get; set; }
        public int Required { get; set; }
        public int Available { get; set; }
        public int Unused { get; set; }
        public bool Unlimited { get; set; }
    }
}
