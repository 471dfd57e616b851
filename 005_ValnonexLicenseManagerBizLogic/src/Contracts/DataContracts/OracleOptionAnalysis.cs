/*
 * Collects the analysis of one Oracle option. The OptionId is fixed at construction, and the class
 * adds descriptive text fields and a list of OracleOptionNote decisions.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The analysis of an Oracle option.
    /// </summary>
    public class OracleOptionAnalysis
    {
        public OracleOptionAnalysis(Guid optionId)
        {
            OptionId = optionId;
        }

        public Guid OptionId { get; }
        public string Abbreviation { get; set; }
        public string Name { get; set; }
        public string InstanceName { get; set; }
        public string ComputerName { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// The list is get-only and starts empty, so callers add notes to it instead of replacing
        /// it.
        /// </summary>
        public List<OracleOptionNote> Desicion { get; } = new List<OracleOptionNote>();
    }
}
