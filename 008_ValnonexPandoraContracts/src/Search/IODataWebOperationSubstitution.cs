/*
 * Declares getting SubstituteData for an operation id and type name, and checking whether an
 * instance was built by this provider.
 */
using System;

namespace Valnonex.Pandora.Contracts.Search
{
    public interface IODataWebOperationSubstitution
    {
        SubstituteData Get(Guid operationId, String typeName);
        bool WasConstructedBy(SubstituteData instance);
    }
}
