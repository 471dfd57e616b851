/*
 * Asks for a delete evaluation of objects given as a map from id to reference string.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.DeleteEntity
{
    public class EvaluateDeleteObjectsRequest
    {
        public IDictionary<Guid, string> ObjectReferences { get; set; }
    }
}
