using System;
using System.ComponentModel;
using Valnonex.Pandora.Contracts.DataQuery;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Defines a Navigation in the Left Navigation Column
    /// </summary>
    public class NavigationItem : NavigationItemBase
    {
        /// <summary>
        /// Gets or sets the disabled.
        /// </summary>
        /// <value>The disabled.</value>
        public bool Disabled { get; set; }

        /// <summary>
        /// Liste verfügbar in der Einzelsuche
        /// </summary>
        [DefaultValue(true)]
        public bool AvailableInSearch { get; set; }

        /// <summary>
        /// Soll die zugeordnete DataQuery oder das Ressource immer in einem neuen Fenster geöffnet werden
        /// </summary>
        public bool OpenInNewWindow { get; set; }
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>The URL.</value>
        public string Url { get; set; }

        /// <summary>
        /// Url that is loaded when using this item
        /// </summary>
        public string ControllerUrl { get; set; }

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        /// <value>The children.</value>
        public NavigationItemBase[] Children { get; set; }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public string Controller { get; set; }

        /// <summary>
        /// Gets or sets the data query.
        /// </summary>
        /// <value>The data query.</value>
        public Guid? DataQuery { get; set; }

        /// <summary>
        ///     Gets or sets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public string Icon { get; set; }

        /// <summary>
        /// Several predefined  filters for the associated datasetview or structure.
        /// </summary>
        public DataQueryFilterInfo[] Filters { get; set; }

        /// <summary>
        /// Non-nullable here, unlike NavigationItemInfo.Application, so an item without an
        /// application holds Guid.Empty rather than null, and mapping between the two types must
        /// treat the two as the same. The DefaultValue(true) on AvailableInSearch does not set the
        /// property: a new instance still starts with false unless something assigns it.
        /// </summary>
        public Guid Application { get; set; }

        /// <summary>
        /// Only if set to true is the default left side navigation hidden. A navigation cann still be rendered via drawers.
        /// </summary>
        public bool HideLeftSideNavigation { get; set; }
    }
}
