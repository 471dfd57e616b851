/*
 * Exception for repository assembly operations that carries a RepositoryAssemblyOperationErrorCode
 * beside the message, such as AssemblyNotFound or AssemblyInvalid, so callers can tell failures
 * apart.
 */
using System;
using Valnonex.ServiceRepository.Contracts.Faults;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    public class RepositoryAssemblyOperationException:Exception
    {
        public RepositoryAssemblyOperationErrorCode ErrorCode { get; private set; }

        public RepositoryAssemblyOperationException(string message, RepositoryAssemblyOperationErrorCode errorCode):base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
