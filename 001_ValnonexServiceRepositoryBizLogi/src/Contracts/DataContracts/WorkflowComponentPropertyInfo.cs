/*
 * Property of a workflow component. It has WorkflowArgumentDescriptor's name, direction and type
 * name plus a display string and Required and IsHidden flags, without inheriting from it. It is
 * marked both [Serializable] and [DataContract].
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [Serializable]
    [DataContract]
    public class WorkflowComponentPropertyInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DisplayString { get; set; }

        [DataMember]
        public ArgumentDirection Direction { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public bool Required { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }
    }
}
