using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>A stored navigation item with everything the navigation is built from.</summary>
    public class NavigationItemData : NavigationItemBase
    {
        public Guid? Application { get; set; }
        public AudienceInfo Audience { get; set; } = new AudienceInfo();
        public bool M42UserRequired { get; set; }
        public string Controller { get; set; }
        public string ControllerUrl { get; set; }
        public bool AvailableInSearch { get; set; }
        public Guid DataQuery { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public bool Disabled { get; set; }
        public bool OpenInNewWindow { get; set; }
        public bool HideLeftSideNavigation { get; set; }
        public int Position { get; set; }
        /// <summary>0: both looks, 1: the old look only, 2: the new look only.</summary>
        public int Look { get; set; }
    }
}
