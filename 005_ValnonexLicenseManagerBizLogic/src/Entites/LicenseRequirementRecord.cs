using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type LCMLicenseDemandType (a license requirement).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseRequirementRecord : DbRecord
    {
        public const string TypeName = "LCMLicenseDemandType";

    }
}
