/*
 * Serializable localization of a string resource, holding only a Value string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class StringResourceLocalization
    {
        [DataMember]
        public string Value { get; set; }
    }
}
