using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.ChangeSession
{
    /// <summary>The solution builder changes a user records between opening and exporting a session.</summary>
    public class SolutionBuilderChangeSession
    {
        public Guid UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public SolutionBuilderObjectChange[] Objects { get; set; }
        public List<SchemaChangeInfo> SchemaChanges { get; set; }
        public RolePermissionChangeInfo[] RolePermissionChanges { get; set; }
    }

    /// <summary>How an object, fragment or relation changed in a session.</summary>
    public enum SolutionBuilderChangeType
    {
        Insert = 1,
        Update = 2,
        Delete = 3,
        UnDelete = 4,
        Refresh = 5
    }

    /// <summary>A recorded change of one object and of its fragments and relations.</summary>
    public class SolutionBuilderObjectChange
    {
        public Guid Id { get; set; }
        public string SchemaName { get; set; }
        public string DisplayName { get; set; }
        public string DisplayString { get; set; }
        public SolutionBuilderChangeType ChangeType { get; set; }
        public SolutionBuilderFragmentChange[] Fragments { get; set; }
        public SolutionBuilderCiFragmentChange[] CiFragments { get; set; }
        public SolutionBuilderRelationChange[] Relations { get; set; }

        /// <summary>True when an update recorded no fragment, localization or relation change.</summary>
        public bool IsEmpty => ChangeType == SolutionBuilderChangeType.Update
                               && (Fragments == null || Fragments.Length == 0)
                               && (CiFragments == null || CiFragments.Length == 0)
                               && (Relations == null || Relations.Length == 0);
    }

    /// <summary>A changed fragment (class row) and its changed attributes.</summary>
    public class SolutionBuilderFragmentChange
    {
        public Guid Id { get; set; }
        public string SchemaName { get; set; }
        public SolutionBuilderChangeType ChangeType { get; set; }
        public string[] Attributes { get; set; }
    }

    /// <summary>A changed localization row of a fragment (Owner the fragment, Lcid the culture).</summary>
    public class SolutionBuilderCiFragmentChange : SolutionBuilderFragmentChange
    {
        public Guid Owner { get; set; }
        public int Lcid { get; set; }
    }

    /// <summary>A changed n:m relation row.</summary>
    public class SolutionBuilderRelationChange
    {
        public Guid Id { get; set; }
        public string SchemaName { get; set; }
        public SolutionBuilderChangeType ChangeType { get; set; }
        public Guid InnerAttribute { get; set; }
        public Guid OuterAttribute { get; set; }
        public string InnerAttributeName { get; set; }
        public string OuterAttributeName { get; set; }
        public string DisplayString { get; set; }
    }

    /// <summary>A recorded schema change (type, class, attribute, relation).</summary>
    public class SchemaChangeInfo
    {
        public Guid SchemaObjectId { get; set; }
        public string InternalName { get; set; }
        public string DisplayName { get; set; }
        public SchemaType SchemaType { get; set; }
        public SchemaChangeType ChangeType { get; set; }
        public JToken InitialSchema { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDaate { get; set; }
    }

    /// <summary>The recorded permission changes of one role.</summary>
    public class RolePermissionChangeInfo
    {
        public Guid RoleObjectId { get; set; }
        public UserRolePermissionsDiff RolePermissionsDiff { get; set; }
    }
}
