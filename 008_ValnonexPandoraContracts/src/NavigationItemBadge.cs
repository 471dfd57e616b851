namespace Valnonex.Pandora.Contracts
{
    using System;

    /// <summary>
    /// Badge which will be shown next to navigation items.
    /// </summary>
    public record NavigationItemBadge
    {
        /// <summary>
        /// Id of the filter on which the badge will be calculated.
        /// </summary>
        public Guid FilterId { get; set; }

        /// <summary>
        /// Gets or sets true if the badge components should be showing numbers.
        /// </summary>
        public bool IsNumeric { get; set; }

        /// <summary>
        /// Tooltip/Hint for badge.
        /// </summary>
        public string Tooltip { get; set; }
    }
}
