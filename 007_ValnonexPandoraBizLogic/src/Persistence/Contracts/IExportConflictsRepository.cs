using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Export;

namespace Valnonex.Pandora.Persistence.Contracts
{
    public interface IExportConflictsRepository
    {
        /// <summary>Ids of the referenced objects that the storage already holds under their schema.</summary>
        Guid[] FilterByReferenceSchema(IEnumerable<ExternalReference> references);
    }
}
