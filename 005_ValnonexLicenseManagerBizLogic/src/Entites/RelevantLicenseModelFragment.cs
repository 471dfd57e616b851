/*
 * Maps one row of SPSSoftwareClassRelevantLicenseModels, reached through
 * SoftwareRecord.RelevantLicenseModels. Each row links a software to one license model ID and
 * holds the CreatedByLIS flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for one license model relevant for a software product (a multi-fragment class).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RelevantLicenseModelFragment : DbFragment
    {
        public const string TableName = "SPSSoftwareClassRelevantLicenseModels";

        public RelevantLicenseModelFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// The LicenseModel column is read and written as a non-nullable Guid.
        /// </summary>
        public Guid LicenseModel
        {
            get { return Adapter.GetValue<Guid>("LicenseModel"); }
            set { Adapter.SetValue<Guid>("LicenseModel", value); }
        }

        public bool CreatedByLIS
        {
            get { return Adapter.GetValue<bool>("CreatedByLIS"); }
            set { Adapter.SetValue<bool>("CreatedByLIS", value); }
        }
    }
}
