/*
 * Generic component storage for a record type derived from ComponentRecord that has a
 * parameterless constructor. It adds a TypeId, a criteria search, and state changes for one id or
 * an array of ids.
 */
using System;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;

namespace Valnonex.ServiceRepository.BizLogic.Components.Repositories
{
    public interface IComponentRepository<T> : IRepository<T> where T : ComponentRecord, new()
    {
        Guid TypeId { get; }

        T[] GetMany(ComponentSearchCreteria searchCreteria);
        void UpdateState(Guid componentId, ComponentState state);
        void UpdateComponentsState(Guid[] componentIds, ComponentState state);
        /// <summary>
        /// The new modifier hides the inherited Get with a form that takes an extra localization
        /// flag.
        /// </summary>
        new T Get(Guid id, bool includeAllLocalization);
    }
}
