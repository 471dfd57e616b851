/*
 * Declares an observer that is told of data changes. It receives whole records as new and old
 * DbRecord pairs; fragment adds, updates and deletes, whose Ci variants also carry an owner Guid
 * and an int lcid; object deletions with an optional display name; pickup table changes; and role
 * permission diffs. IsConfigurationProject exposes a read-only flag.
 */
using System;
using System.Data;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface ISolutionBuilderChangeObserver
    {
        void UpdateData(DbRecord newObject, DbRecord oldObject);

        /// <summary>
        /// changedAttributes is a params array, so a call may pass any number of attribute names,
        /// including none.
        /// </summary>
        void UpdateFragment(Guid objectId, string typeName, Guid fragmentId, string className, bool isNew, params string[] changedAttributes);

        void UpdateCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className, bool isNew, params string[] changedAttributes);

        void AddFragment(Guid objectId, string typeName, Guid fragmentId, string className);

        void AddCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className);

        void DeleteFragment(Guid objectId, string typeName, Guid fragmentId, string className);

        void DeleteCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className);

        void DeleteObject(Guid objectId, string typeName, string displayName = null);

        /// <summary>
        /// Takes the original and current DataTable together with the class schema they belong to.
        /// </summary>
        void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable current);

        void UpdateRolePermissions(Guid roleObjectId, UserRolePermissionsDiff permissionsDiff);

        Boolean IsConfigurationProject { get; }
    }
}
