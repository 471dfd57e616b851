/*
 * Shared base for layout items, holding their id, property array and the license-skip flag
 * reachable only via ILicensedItem.
 */
using System;
using Valnonex.Pandora.Contracts.Licensing;

namespace Valnonex.Pandora.Contracts
{
    public class LayoutItemBase : ILicensedItem
    {
        public Guid Id { get; set; }

        public LayoutItemProperty[] Properties { get; set; }

        bool ILicensedItem.SkipLicenseChecking { get; set; }
    }
}
