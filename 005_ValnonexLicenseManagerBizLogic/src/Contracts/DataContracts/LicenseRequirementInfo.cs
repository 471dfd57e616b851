/*
 * Identifies one licence requirement by ID, with its licence model, software, company code and a
 * numeric qualification.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// A licence requirement.
    /// </summary>
    public class LicenseRequirementInfo
    {
        public Guid Id { get; set; }
        public Guid LicenseModel { get; set; }
        public Guid Software { get; set; }
        public int Qualification { get; set; }
        public Guid CompanyCode { get; set; }
    }
}
