/*
 * Dependency by name, type name and assembly name; marked both [Serializable] and [DataContract],
 * so binary serialization and DataContractSerializer both handle it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [Serializable]
    [DataContract]
    public class ComponentDependency
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public string AssemblyName { get; set; }
    }
}
