using System;

namespace Valnonex.Contracts.Common.Security
{
    /// <summary>
    /// Who may see an object: unrestricted, or the listed users, roles, locations and org units,
    /// plus the audiences of the objects in InheritedFrom. Member arrays start empty, never null.
    /// </summary>
    public class AudienceInfo
    {
        public Guid Id { get; set; }

        public bool Unrestricted { get; set; }

        public Guid[] Users { get; set; } = Array.Empty<Guid>();

        public Guid[] Roles { get; set; } = Array.Empty<Guid>();

        public Guid[] Locations { get; set; } = Array.Empty<Guid>();

        public Guid[] OrgUnits { get; set; } = Array.Empty<Guid>();

        public Guid[] InheritedFrom { get; set; } = Array.Empty<Guid>();

        public Guid[] RelatedObjects { get; set; } = Array.Empty<Guid>();

        public bool ConsiderRelated { get; set; }

        /// <summary>
        /// Admins pass only when this is false.
        /// </summary>
        public bool StrictAdminControl { get; set; }

        /// <summary>
        /// Set when any rule was stored for the object.
        /// </summary>
        public bool Configured { get; set; }

        /// <summary>
        /// Set on an aggregated audience whose sources differ.
        /// </summary>
        public bool Ambiguous { get; set; }
    }
}
