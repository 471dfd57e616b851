/*
 * Serializable description of a related entity: its Guid, a display string, and its entity type
 * and entity name held as plain strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    [DataContract]
    public class RelatedObjectInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string DisplayString { get; set; }

        [DataMember]
        public string EntityType { get; set; }

        [DataMember]
        public string EntityName { get; set; }
    }
}
