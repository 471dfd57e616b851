/*
 * Carries one step of a workflow's visual group as a data contract. Every property is a data
 * member, so all of them cross the service boundary. Version holds a Guid, not a version number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A step of a workflow's visual group.
    /// </summary>
    [DataContract]
    public class WorkflowVisualStepInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Image { get; set; }

        [DataMember]
        public int Position { get; set; }

        [DataMember]
        public Guid Version { get; set; }
    }
}
