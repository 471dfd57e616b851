/*
 * Declares an item with a read-only Guid id and a settable flag to skip license checking.
 */
using System;

namespace Valnonex.Pandora.Contracts.Licensing
{
    public interface ILicensedItem
    {
        bool SkipLicenseChecking { get; set; }
        Guid Id { get; }
    }
}
