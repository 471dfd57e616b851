/*
 * Previews one licence requirement: its demand state, owner (location, cost centre, OU), computer
 * and target, software with name, version and manufacturer, licence model, company code and count.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The preview of a licence requirement.
    /// </summary>
    public class LicenseRequirementPreviewInfo
    {
        public Guid Id { get; set; }
        /// <summary>
        /// When unset, this reads as Default, the enum's first member.
        /// </summary>
        public LicenseDemandState State { get; set; }
        public Guid Location { get; set; }
        public Guid CostCenter { get; set; }
        public Guid Ou { get; set; }
        public Guid Computer { get; set; }
        public Guid Software { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid Target { get; set; }
        public string SoftwareName { get; set; }
        public string SoftwareVersion { get; set; }
        public Guid Manufacturer { get; set; }
        public int Count { get; set; }
        public Guid CompanyCode { get; set; }
    }
}
