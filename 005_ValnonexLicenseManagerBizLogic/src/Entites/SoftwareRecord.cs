/*
 * Exposes a software record of type SPSSoftwareType as typed fragments, fetched from the Adapter
 * on each read. Base data, common class data and application usage settings come back as single
 * fragments. Relevant license models and executables come back as DbMultiFragment collections,
 * where one software can have several rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type SPSSoftwareType.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SoftwareRecord : DbRecord
    {
        public const string TypeName = "SPSSoftwareType";

        public SoftwareBaseFragment SoftwareBase
        {
            get { return Adapter.GetFragment<SoftwareBaseFragment>(); }
        }

        public CommonClassFragment CommonClassFragment
        {
            get { return Adapter.GetFragment<CommonClassFragment>(); }
        }

        /// <summary>
        /// ApplicationUsageSettings returns the ApplicationUsageFragment; the property name differs
        /// from the fragment class name.
        /// </summary>
        public ApplicationUsageFragment ApplicationUsageSettings
        {
            get { return Adapter.GetFragment<ApplicationUsageFragment>(); }
        }

        public DbMultiFragment<RelevantLicenseModelFragment> RelevantLicenseModels
        {
            get { return Adapter.GetMultiFragment<RelevantLicenseModelFragment>(); }
        }

        public DbMultiFragment<ApplicationExecutableFragment> Executables
        {
            get { return Adapter.GetMultiFragment<ApplicationExecutableFragment>(); }
        }
    }
}
