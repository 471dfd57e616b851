/*
 * Serializable pair of a Guid id and a display name for a task; both are data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class ActionTaskInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
