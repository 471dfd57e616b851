/*
 * Declares a fragment for SPSCostCenterClassBase with no mapped columns; it only binds the table
 * name to DbFragment.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class CostCenterFragment : DbFragment
    {
        public const string TableName = "SPSCostCenterClassBase";

        public CostCenterFragment()
            : base(TableName)
        {
        }
    }
}
