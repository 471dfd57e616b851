using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The usage state of a software.
    /// </summary>
    public class UsageStatusRecord
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public int Value { get; set; }
        public string Items { get; set; }
    }
}
