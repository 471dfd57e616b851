/*
 * Wraps a database record of type LCMLicenseDemandRuleType. It exposes the record's base fragment,
 * fetched from the Adapter on each property read, so demand rule data is reached through
 * LicenseDemandRuleBase.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database record of type LCMLicenseDemandRuleType.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseDemandRuleRecord : DbRecord
    {
        public const string TypeName = "LCMLicenseDemandRuleType";

        public LicenseDemandRuleBaseFragment LicenseDemandRuleBase
        {
            get { return Adapter.GetFragment<LicenseDemandRuleBaseFragment>(); }
        }
    }
}
