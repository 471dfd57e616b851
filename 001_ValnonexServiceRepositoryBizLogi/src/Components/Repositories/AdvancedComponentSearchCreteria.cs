/*
 * Extends the component search criteria with assembly IDs, a client-execution flag and a free-form
 * extra filter string.
 */
using System;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components.Repositories
{
    public class AdvancedComponentSearchCreteria : ComponentSearchCreteria
    {
        public Guid[] AssemblyIds { get; set; }

        public bool CanBeExecutedOnClient { get; set; }

        public string AdditionalFilter { get; set; }
    }
}
