/*
 * Data-contract link from a process to an object: the object's id, its type id in CI, the kind of
 * relation, and details of the object in ObjectInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valnonex.Contracts.ServiceManagement;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class ProcessRelatedObject
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public Guid CI { get; set; }

        [DataMember]
        public ProcessObjectRelationType RelationType { get; set; }

        [DataMember]
        public RelatedObjectInfo ObjectInfo { get; set; }
    }
}
