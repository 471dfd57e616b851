using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Licensing;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Keeps only the items the installed license covers.
    /// </summary>
    public interface ILicenseCheck
    {
        IEnumerable<T> FilterLicensedItems<T>(IEnumerable<T> items) where T : ILicensedItem;
    }
}
