/*
 * Exposes a license model record of type LCMLicenseModelType through one fragment,
 * LicenseModelBaseFragment, which the Adapter supplies on each read of LicenseModelBase; the
 * record itself holds no data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type LCMLicenseModelType.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseModelRecord : DbRecord
    {
        public const string TypeName = "LCMLicenseModelType";

        public LicenseModelBaseFragment LicenseModelBase
        {
            get { return Adapter.GetFragment<LicenseModelBaseFragment>(); }
        }
    }
}
