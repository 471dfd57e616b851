/*
 * Adds binary-component checks to the general validator: registering a batch of component
 * descriptions, validating one assembly file by path, and deactivating a stored binary record.
 */
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public interface IBinaryComponentValidator : IComponentValidator
    {
        bool CanRegister(RegisterBinaryComponentInfo[] components, bool checkTypeUniquety, bool throwException = false, string assembliesFolder = null);

        bool ValidateAssembly(string assemblyPath);

        bool CanDeactivate(BinaryComponentRecord component, bool throwException = false);
    }
}
