/*
 * Serializable request for a new version of a component named by ComponentId, with XAML, a
 * diagram, a comment and a major-version flag; it does not inherit ComponentDetails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class RegisterXamlComponentVersionInfo
    {
        [DataMember]
        public Guid ComponentId { get; set; }

        [DataMember]
        public string Xaml { get; set; }

        [DataMember]
        public string Diagram { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public bool IsMajorVersion { get; set; }
    }
}
