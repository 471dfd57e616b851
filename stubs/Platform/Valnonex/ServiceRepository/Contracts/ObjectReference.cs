// Stand-in for the application platform: a service repository contract type the workflow engine stand-in shares with part 001.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts
{
    /// <summary>
    /// An object a workflow run is related to.
    /// </summary>
    [DataContract]
    public class ObjectReference
    {
        [DataMember]
        public Guid ObjectId { get; set; }

        [DataMember]
        public Guid TypeId { get; set; }

        [DataMember]
        public ObjectType Type { get; set; }
    }
}
