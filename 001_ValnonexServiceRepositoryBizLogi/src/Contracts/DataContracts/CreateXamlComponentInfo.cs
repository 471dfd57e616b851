using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A new working copy, empty or copied from another component.
    /// </summary>
    [DataContract]
    public class CreateXamlComponentInfo : RegisterXamlComponentInfo
    {
        [DataMember]
        public Guid FromComponentId { get; set; }
    }
}
