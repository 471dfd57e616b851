/*
 * Serializable pair of a Guid id and an IsAllowed flag; IsAllowed is false when unset.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class TabulatorSecurityInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public bool IsAllowed { get; set; }
    }
}
