/*
 * Shared data contract for navigation entries, extended by NavigationItem, NavigationItemInfo and
 * NavigationStructureItem. Because NavigationItem.Children is typed as this base, one tree can mix
 * all three kinds.
 */
using System;
using Valnonex.Pandora.Contracts.Licensing;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Data contract containig all data to display in navigation
    /// </summary>
    public class NavigationItemBase : ILicensedItem
    {
        public Guid Id { get; set; }

        public Guid ObjectId { get; set; }

        public Guid? Widget { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public Guid Parent { get; set; }

        public Guid? Owner { get; set; }

        public string ImplementationType { get; set; }

        /// <summary>
        /// Starts as true, so an item counts as enabled unless a caller or deserializer sets it to
        /// false.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public string VisibilityCondition { get; set; }

        public bool HideIfNoChildAvailable { get; set; }

        public bool ShowStructureInNavigation { get; set; }

        public bool ShowNestedNavigationInTabs { get; set; }

        public Guid? DefaultFilter { get; set; }

        public NavigationItemBadge Badge { get; set; }

        /// <summary>
        /// Explicit interface implementation: it can be read or set only through an ILicensedItem
        /// reference, not as a public member of this class.
        /// </summary>
        bool ILicensedItem.SkipLicenseChecking { get; set; }

        public Guid? UnifiedSearchApplication { get; set; }

        /// <summary>
        ///     Can this navigation items settings be edited by anyone.
        /// </summary>
        public bool IsEditable { get; set; }
    }
}
