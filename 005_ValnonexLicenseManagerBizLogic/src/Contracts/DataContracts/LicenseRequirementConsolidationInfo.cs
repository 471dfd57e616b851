/*
 * Names the consolidation action for the listed object IDs, together with a base ID and the reason
 * given.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The licence requirements to consolidate.
    /// </summary>
    public class LicenseRequirementConsolidationInfo
    {
        public LicenseRequirementConsolidationAction Action { get; set; }
        public Guid[] ObjectIDs { get; set; }
        public Guid BaseID { get; set; }
        public string Reason { get; set; }
    }
}
