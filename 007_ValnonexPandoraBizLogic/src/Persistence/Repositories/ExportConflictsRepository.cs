/*
 * Returns the distinct ids of external references whose object exists under the referenced schema,
 * so those references can be dropped as conflicts. References with no schema name or an empty id
 * are skipped without a query. Every other reference costs one lookup of ID in its schema's table,
 * and a null list gives an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    public class ExportConflictsRepository : RepositoryBase, IExportConflictsRepository
    {
        public ExportConflictsRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// A reference whose object the storage holds under the referenced schema is no conflict.
        /// </summary>
        public Guid[] FilterByReferenceSchema(IEnumerable<ExternalReference> references)
            => (references ?? Enumerable.Empty<ExternalReference>())
                .Where(r => !string.IsNullOrEmpty(r.ExternalReferenceSchemaName) && r.ExternalReferenceId != Guid.Empty)
                .Where(r => DbProvider.GetUnsecureData(r.ExternalReferenceSchemaName, "ID", "ID = @id", ("@id", r.ExternalReferenceId)).Rows.Count > 0)
                .Select(r => r.ExternalReferenceId)
                .Distinct()
                .ToArray();
    }
}
