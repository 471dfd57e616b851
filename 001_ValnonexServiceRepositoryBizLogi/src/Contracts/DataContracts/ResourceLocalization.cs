using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// One culture's localization of a resource.
    /// </summary>
    [DataContract]
    public class ResourceLocalization<T>
    {
        [DataMember]
        public int Culture { get; set; }

        [DataMember]
        public T Localization { get; set; }
    }
}
