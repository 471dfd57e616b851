/*
 * Exposes a license pool record of type LCMLicensePoolType through its LicensePoolBaseFragment,
 * fetched from the Adapter on each read; the name, usage sets and licenses all live in that
 * fragment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type LCMLicensePoolType.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicensePoolRecord : DbRecord
    {
        public const string TypeName = "LCMLicensePoolType";

        public LicensePoolBaseFragment LicensePoolBase
        {
            get { return Adapter.GetFragment<LicensePoolBaseFragment>(); }
        }
    }
}
