/*
 * Reads and updates entity data: fragment queries, enumerations, uniqueness checks for attribute
 * values, data trees, property updates and object type names.
 */
using Valnonex.Pandora.Contracts.DataQuery;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IEntityDataService
    {
        EntityFragmentResult GetEntityFragments(EntityFragmentRequest request);
        /// <summary>
        /// Takes the same request as the overload above, further narrowed by a filter template
        /// string.
        /// </summary>
        EntityFragmentResult GetEntityFragments(EntityFragmentRequest request, string filterTemplate);

        EntityEnumeration GetEnumeration(string name, EntityEnumerationVisibilityMode mode = EntityEnumerationVisibilityMode.None);

        bool EnsureUniqueData(string entityClass, string attributeName, Guid objectId, string value, string entityType = null);

        IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData, string filterTemplate);

        void UpdateProperties(UpdateInfo info);

        string GetObjectTypeName(Guid objectId);
    }
}
