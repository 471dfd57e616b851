/*
 * Requests deletion of objects given as a map from object id to reference string, together with an
 * operation hash, extra parameters and the application name.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class DeleteEntityObjectsRequest
    {
        public IDictionary<Guid, string> ObjectReferences { get; set; }
        public int OperationHash { get; set; }
        public string ExtraParams { get; set; }
        public string Application { get; set; }
    }
}
