using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// An activity (binary) component and the assembly that implements it.
    /// </summary>
    [DataContract]
    public class BinaryComponentInfo : ComponentInfo
    {
        [DataMember]
        public RepositoryAssemblyInfo Assembly { get; set; }

        [DataMember]
        public string ImplementationType { get; set; }

        [DataMember]
        public bool ExecuteOnServer { get; set; }

        [DataMember]
        public bool WorkerCompatible { get; set; }
    }
}
