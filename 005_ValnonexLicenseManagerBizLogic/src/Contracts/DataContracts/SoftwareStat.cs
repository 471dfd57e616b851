/*
 * Holds six integer licence figures for one software: missing, licensed, required, used, unused
 * and available. This class enforces no relation between them.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Statistics of a software.
    /// </summary>
    public class SoftwareStat
    {
        public int Missing { get; set; }
        public int Licensed { get; set; }
        public int Required { get; set; }
        public int Used { get; set; }
        public int Unused { get; set; }
        public int Available { get; set; }
    }
}
