/*
 * Serializable component filter on id, name, type and a not-hidden flag; Type is the [Flags]
 * ComponentType, so a combined value can be sent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class ComponentSearchCreteria
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ComponentType Type { get; set; }

        [DataMember]
        public bool IsNotHidden { get; set; }
    }
}
