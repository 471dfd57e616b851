/*
 * Adds an upper version bound, kept as a plain string, to the base dependency record.
 */
using Valnonex.Contracts.Common.ConfigurationProject;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class ExgaDependentPackageInfo : DependentPackageInfo
    {
        public string MaximumRequiredVersion { get; set; }
    }
}
