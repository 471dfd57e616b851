/*
 * One point of a requirement trend, giving its date both as year, month and day numbers and as
 * text, with the value at that date.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The trend of licence requirements.
    /// </summary>
    public class LicenseRequirementTrendInfo
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public string Date { get; set; }
        public int Value { get; set; }
    }
}
