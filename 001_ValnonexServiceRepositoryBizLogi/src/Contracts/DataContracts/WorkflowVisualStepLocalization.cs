/*
 * Holds the per-culture value of a visual step, its localized name, as a data contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class WorkflowVisualStepLocalization
    {
        [DataMember]
        public string Name { get; set; }
    }
}
