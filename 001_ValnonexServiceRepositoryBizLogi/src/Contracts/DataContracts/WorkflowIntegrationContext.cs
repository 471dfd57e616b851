using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// An integration context a workflow can be assigned to.
    /// </summary>
    [DataContract]
    public class WorkflowIntegrationContext
    {
        [DataMember]
        public int Value { get; set; }

        [DataMember]
        public string DisplayString { get; set; }

        [DataMember]
        public WorkflowContextType ExecuteOnClient { get; set; }
    }
}
