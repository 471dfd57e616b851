using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// An activity assembly stored in the repository.
    /// </summary>
    [DataContract]
    public class RepositoryAssemblyInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public string Uri { get; set; }
    }
}
