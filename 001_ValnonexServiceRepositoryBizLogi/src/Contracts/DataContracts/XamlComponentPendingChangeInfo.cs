/*
 * Describes a working copy with its XAML and diagram text, extending the component details. Unlike
 * XamlComponentInfo, it stores the integration context as an int, and it also carries a visual
 * group id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A working copy held in the intermediate storage.
    /// </summary>
    [DataContract]
    public class XamlComponentPendingChangeInfo : ComponentDetails
    {
        [DataMember]
        public string Xaml { get; set; }

        [DataMember]
        public string Diagram { get; set; }

        [DataMember]
        public int IntegrationContext { get; set; }

        [DataMember]
        public Guid WorkflowConfiguration { get; set; }

        [DataMember]
        public Guid VisualGroupId { get; set; }
    }
}
