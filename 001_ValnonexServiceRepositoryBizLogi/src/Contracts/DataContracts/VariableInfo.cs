/*
 * Holds all four members as plain strings marked for data contract serialization, so a variable's
 * type and value both travel as text rather than as typed objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A workflow variable's value at a tracking event.
    /// </summary>
    [DataContract]
    public class VariableInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string VariableType { get; set; }
    }
}
