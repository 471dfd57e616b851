/*
 * Declares yes/no checks for locking, activating, deactivating and registering a component.
 * CanRegisterComponent aside, each takes a throwException flag that defaults to false.
 */
using System;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public interface IComponentValidator
    {
        bool CanLock(ComponentRecord dbObject, bool throwException = false);
        /// <summary>
        /// CanActivate has two forms, one taking a type id and component id and one taking a loaded
        /// record.
        /// </summary>
        bool CanActivate(Guid typeId, Guid componentId, bool throwException = false);
        bool CanActivate(ComponentRecord component, bool throwException = false);
        bool CanDeactivate(Guid typeId, ComponentRecord component, bool throwException = false);

        bool CanRegisterComponent(ComponentDetails component);
    }
}
