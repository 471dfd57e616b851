/*
 * Holds dependent packages. Each helper returns null when the list is empty, otherwise an array or
 * the list itself.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Common.ConfigurationProject;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class ExgaDependentPackageInfoList : List<ExgaDependentPackageInfo>
    {
        public ExgaDependentPackageInfo[] ToArrayOrNull() => this.Any() ? this.ToArray() : null;

        /// <summary>
        /// Array covariance lets the derived array be returned as the base array type.
        /// </summary>
        public DependentPackageInfo[] ToBaseArrayOrNull() => this.Any() ? this.ToArray() : null;

        public ExgaDependentPackageInfoList EmptyToNull() => this.Any() ? this : null;
    }
}
