/*
 * Serializable registration request for a binary component: ComponentDetails plus the implementing
 * assembly's Guid, its type name, and ExecuteOnServer and WorkerCompatible flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class RegisterBinaryComponentInfo : ComponentDetails
    {
        [DataMember]
        public Guid ImplementationAssemblyId { get; set; }

        [DataMember]
        public string ImplementationType { get; set; }

        [DataMember]
        public bool ExecuteOnServer { get; set; }

        [DataMember]
        public bool WorkerCompatible { get; set; }
    }
}
