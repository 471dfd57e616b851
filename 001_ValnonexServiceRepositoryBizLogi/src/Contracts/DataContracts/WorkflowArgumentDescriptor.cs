/*
 * Argument described by name, ArgumentDirection and type name as a string; marked both
 * [Serializable] and [DataContract] for binary and data contract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [Serializable]
    [DataContract]
    public class WorkflowArgumentDescriptor
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ArgumentDirection Direction { get; set; }

        [DataMember]
        public string TypeName { get; set; }
    }
}
