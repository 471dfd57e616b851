/*
 * Reads invoice and order numbers from the SPSAssetClassOrder table; both properties are
 * read-only, and the table name is passed as a literal rather than through a TableName constant.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class AssetOrderFragment : DbFragment
    {
        public AssetOrderFragment()
            : base("SPSAssetClassOrder")
        {
        }

        public string InvoiceNumber
        {
            get { return Adapter.GetValue<string>("InvoiceNumber"); }
        }

        public string OrderNumber
        {
            get { return Adapter.GetValue<string>("OrderNumber"); }
        }
    }
}
