/*
 * Holds a dashboard audience as plain data: two ids, the Roles, Users and Editors Guid arrays,
 * which each start empty rather than null and carry a SchemaRelation name, and three boolean
 * flags.
 */
using System;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget
{
    public class DashboardAudienceInfo
    {
        public Guid ObjectId { get; set; }
        public Guid Id { get; set; }
        public bool Unrestricted { get; set; }

        [SchemaRelation(Name = "SPSSecurityClassRole")]
        public Guid[] Roles { get; set; } = Array.Empty<Guid>();

        [SchemaRelation(Name = "SPSUserClassBase")]
        public Guid[] Users { get; set; } = Array.Empty<Guid>();

        [SchemaRelation(Name = "SPSCommonClassBase")]
        public Guid[] Editors { get; set; } = Array.Empty<Guid>();

        public bool ShareInstances { get; set; }
        public bool PublishInstances { get; set; }
    }
}
