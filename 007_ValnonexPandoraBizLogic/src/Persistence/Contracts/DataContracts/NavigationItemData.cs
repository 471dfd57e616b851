using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.DataContracts
{
    /// <summary>A stored navigation item with everything the navigation is built from.</summary>
    public class NavigationItemData : NavigationItemInfo
    {
        public AudienceInfo Audience { get; set; } = new AudienceInfo();
        public bool M42UserRequired { get; set; }
        /// <summary>0: both looks, 1: the old look only, 2: the new look only.</summary>
        public int Look { get; set; }
    }
}
