using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [Serializable]
    [DataContract]
    public class AssemblyInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }
    }
}
