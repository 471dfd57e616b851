using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Fragments of any class, read for pickers, trees and access checks.</summary>
    public interface IEntityDataRepository
    {
        /// <summary>
        /// The fragments of the request's class that match its filter, IDs and search text (and the
        /// data query's primary filter and the template when given), with their display strings.
        /// </summary>
        EntityFragmentResult GetEntityFragments(EntityFragmentRequest request, DataQueryInfo dataQuery = null, string filterTemplate = null, bool unsecure = true);

        /// <summary>The fragments of a class as a tree along the parent expression.</summary>
        IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData);

        /// <summary>True when no other object has the value in the attribute.</summary>
        bool EnsureUniqueData(string entityClass, string attributeName, Guid objectId, string value, string entityType = null);

        /// <summary>The type ID of an object (Guid.Empty when unknown).</summary>
        Guid GetObjectTypeId(Guid objectId);
    }
}
