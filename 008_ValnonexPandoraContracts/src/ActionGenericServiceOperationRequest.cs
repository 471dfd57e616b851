/*
 * Carries object ids grouped by type name for a service operation.
 */
using System;
using System.Linq;

namespace Valnonex.Pandora.Contracts
{
    public class ActionGenericServiceOperationRequest
    {
        public ServiceOperationRequestObjectIds[] Objects { get; set; }

        public Guid[] GetAllIds()
        {
            // Null Objects gives null; order and duplicates are kept, so entries [a,b] and [c]
            // give [a,b,c].
            return this.Objects?.SelectMany(o => o.ObjectIds).ToArray();
        }
    }

    public class ServiceOperationRequestObjectIds
    {
        public Guid[] ObjectIds { get; set; }

        public string TypeName { get; set; }
    }
}
