using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Decides whether the current caller may run a web service operation.
    /// </summary>
    public interface IWebServiceRepositorySecurity
    {
        bool IsMethodAllowed(Guid operationId, Guid serviceObjId, IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers);
    }
}
