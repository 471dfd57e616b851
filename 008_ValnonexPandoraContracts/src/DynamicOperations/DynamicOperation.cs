/*
 * Identifies a service operation to invoke dynamically, together with an HTTP method and its
 * parameters. Parameters has a private setter and is created empty in the constructor, so callers
 * add to that one collection rather than replace it.
 */
using System;
using System.Collections.ObjectModel;

namespace Valnonex.Pandora.Contracts.DynamicOperations
{
    public class DynamicOperation
    {
        public Guid ServiceObjectId { get; set; }
        public Guid OperationId { get; set; }
        public Collection<DynamicParameter> Parameters { get; private set; }
        public string HttpMethod { get; set; }

        public DynamicOperation()
        {
            Parameters = new Collection<DynamicParameter>();
        }
    }
}
