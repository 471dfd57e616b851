using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored entity actions (PDRActionType).</summary>
    public interface IEntityActionRepository
    {
        IEnumerable<ActionData> GetActions();

        /// <summary>The IDs among the given ones whose state attribute (in the state class, joined through the field) is one of the states.</summary>
        Guid[] CheckObjects(string stateClassName, string field, Guid[] ids, string stateAttributeName, int[] states);

        /// <summary>The translations of the actions' titles and descriptions, keyed by action object ID.</summary>
        Dictionary<Guid, LocalizationDataAttribute[]> GetSchemaLocalization();
    }
}
