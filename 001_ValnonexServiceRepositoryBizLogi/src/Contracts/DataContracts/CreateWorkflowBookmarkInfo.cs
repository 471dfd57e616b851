/*
 * Serializable request data naming a workflow process instance Guid and a key, with a summary, a
 * description, a schema type, an external object Guid and an external system URL string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class CreateWorkflowBookmarkInfo
    {
        [DataMember]
        public Guid WorkflowProcessInstanceId { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Summary { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string SchemaType { get; set; }

        [DataMember]
        public Guid ExternalObjectId { get; set; }

        [DataMember]
        public string ExternalSystemUrl { get; set; }
    }
}
