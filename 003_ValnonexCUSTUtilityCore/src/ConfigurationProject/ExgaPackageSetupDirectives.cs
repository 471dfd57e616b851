/*
 * Derives from the base setup directives type and adds no members of its own.
 */
using Valnonex.Contracts.Common.ConfigurationProject;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class ExgaPackageSetupDirectives : PackageSetupDirectives
    {
    }
}
