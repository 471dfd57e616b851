// Stand-in for the application platform: the legacy licence-management engine's changes of one class (fragment) of an object.
using System;
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class ClassChanges
    {
        public Guid FragmentID { get; set; }
        /// <summary>Whether the fragment row was added, modified or deleted.</summary>
        public DataState State { get; set; }
        /// <summary>The changed attributes by name.</summary>
        public Dictionary<string, AttributeChanges> Changes { get; } = new Dictionary<string, AttributeChanges>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The changed relation attributes by name.</summary>
        public Dictionary<string, ClassRelationChanges> Relations { get; } = new Dictionary<string, ClassRelationChanges>(StringComparer.OrdinalIgnoreCase);
    }
}
