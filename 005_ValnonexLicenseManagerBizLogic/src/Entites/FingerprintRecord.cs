/*
 * Record type tagged with SPSApplicationType whose only member obtains a CommonClassFragment
 * through Adapter.GetFragment each time it is read.
 */
using System.Diagnostics.CodeAnalysis;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class FingerprintRecord : DbRecord
    {
        public const string TypeName = "SPSApplicationType";

        public CommonClassFragment CommonClassFragment
        {
            get { return Adapter.GetFragment<CommonClassFragment>(); }
        }
    }
}
