namespace Valnonex.Pandora.Contracts
{
    using System;

    /// <summary>
    /// Sibling of NavigationItem, not a subtype: both derive from NavigationItemBase and each
    /// declares its own copies of the members they share.
    /// </summary>
    public class NavigationItemInfo : NavigationItemBase
    {
        public string Controller { get; set; }

        public int Position { get; set; }

        public string Url { get; set; }

        public string ControllerUrl { get; set; }

        /// <summary>
        ///     Gets or sets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public string Icon { get; set; }

        public bool Disabled { get; set; }

        /// <summary>
        /// Liste verfügbar in der Einzelsuche
        /// </summary>
        public bool AvailableInSearch { get; set; }

        /// <summary>
        /// Soll die zugeordnete DataQuery oder das Ressource immer in einem neuen Fenster geöffnet werden
        /// </summary>
        public bool OpenInNewWindow { get; set; }

        /// <summary>
        /// Non-nullable here while NavigationItem.DataQuery is nullable; a missing query becomes
        /// Guid.Empty.
        /// </summary>
        public Guid DataQuery { get; set; }

        public Guid? Application { get; set; }

        /// <summary>
        /// Only if set to true is the default left side navigation hidden. A navigation cann still be rendered via drawers.
        /// </summary>
        public bool HideLeftSideNavigation { get; set; }
    }
}
