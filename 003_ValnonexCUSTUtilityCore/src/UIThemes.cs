/*
 * Two theme item types extend PortalThemeItem with extra editable settings, one for panel border
 * and background, one for drop shadows. Both use the PropertySorter converter so that
 * PropertyOrder values set their display sequence, and both name BaseColor as the default
 * property.
 */
using System;
using System.Drawing;

using System.Xml.Serialization;

namespace Valnonex.CUSTUtility.Core
{
    [global::System.Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(PropertySorter))]	// attention: wegen PropertyOrder
    [System.ComponentModel.DefaultProperty("BaseColor")]
    public class PortalThemePanelItem : PortalThemeItem
    {
        /// <summary>
        /// Internal, so only code in this assembly creates panel items; theme and kind pass
        /// straight to the base constructor.
        /// </summary>
        internal PortalThemePanelItem(PortalTheme theme, PortalThemeKind kind) : base(theme, kind) { }


        [System.ComponentModel.DisplayName("Has Panel Border")]
        [PropertyOrder(251)]
        public bool HasPanelBorder { get; set; }


        [System.ComponentModel.DisplayName("Has Panel Background")]
        [PropertyOrder(252)]
        public bool HasPanelBackground { get; set; }


        /// <summary>
        /// PropertyOrder values 251 to 254 set the sequence of the four panel settings.
        /// </summary>
        [System.ComponentModel.DisplayName("Panel Background")]
        [PropertyOrder(253)]
        public Color PanelBackground { get; set; }

        [System.ComponentModel.DisplayName("Panel Background Gradient")]
        [PropertyOrder(254)]
        public Color PanelBackgroundGradient { get; set; }
    }

    [global::System.Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(PropertySorter))]	// attention: wegen PropertyOrder
    [System.ComponentModel.DefaultProperty("BaseColor")]
    public class PortalThemeShadowItem : PortalThemeItem
    {
        /// <summary>
        /// Same internal construction rule as the panel item.
        /// </summary>
        internal PortalThemeShadowItem(PortalTheme theme, PortalThemeKind kind) : base(theme, kind) { }

        /// <summary>
        /// Order values start at 250 here.
        /// </summary>
        [System.ComponentModel.DisplayName("Has Drop Shadow")]
        [PropertyOrder(250)]
        public bool HasDropShadow { get; set; }

        [System.ComponentModel.DisplayName("Drop Shadow")]
        [PropertyOrder(251)]
        public Color DropShadow { get; set; }
    }
}
