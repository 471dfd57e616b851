using System;

namespace Valnonex.Pandora.Persistence.Contracts.Generic
{
    /// <summary>Objects of any schema type, by type name.</summary>
    public interface IGenericObjectRepository
    {
        /// <summary>The stored object with its main part and the related parts named (null: the main part only).</summary>
        IDynamicRepository GetRepository(string typeName, Guid objectId, string[] relatedTables);

        /// <summary>An empty object of the type with the given id, saved on Update.</summary>
        IDynamicRepository CreateRepository(string typeName, Guid objectId);

        /// <summary>False when no object of the type has the id.</summary>
        bool Delete(string typeName, Guid objectId);
    }
}
