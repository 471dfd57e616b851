/*
 * Maps the SPSApplicationUsageClassExecutable table as a fragment: DbFragment receives the table
 * name, and both properties read and write same-named columns through Adapter, so their values
 * live in the adapter rather than in fields.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    [ExcludeFromCodeCoverage]
    public class ApplicationExecutableFragment : DbFragment
    {
        /// <summary>
        /// Passed to the base constructor; the Executable and Version columns used below belong to
        /// this table.
        /// </summary>
        public const string TableName = "SPSApplicationUsageClassExecutable";

        public ApplicationExecutableFragment()
            : base(TableName)
        {
        }

        public string Executable
        {
            get
            {
                return Adapter.GetValue<string>("Executable");
            }
            set
            {
                Adapter.SetValue<string>("Executable", value);
            }
        }

        public string Version
        {
            get
            {
                return Adapter.GetValue<string>("Version");
            }
            set
            {
                Adapter.SetValue<string>("Version", value);
            }
        }
    }
}
