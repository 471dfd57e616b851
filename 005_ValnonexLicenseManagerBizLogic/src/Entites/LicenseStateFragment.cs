/*
 * Maps SPSAssetClassLicenseState and offers only getters, so the state of a license can be read
 * through this class but not written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the computed state of a license.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseStateFragment : DbFragment
    {
        public const string TableName = "SPSAssetClassLicenseState";

        public LicenseStateFragment()
            : base(TableName)
        {
        }

        public bool Unlimited
        {
            get { return Adapter.GetValue<bool>("Unlimited"); }
        }

        /// <summary>
        /// AvailableCount and Unlimited are separate columns, each read on its own through Adapter.
        /// </summary>
        public int AvailableCount
        {
            get { return Adapter.GetValue<int>("AvailableCount"); }
        }
    }
}
