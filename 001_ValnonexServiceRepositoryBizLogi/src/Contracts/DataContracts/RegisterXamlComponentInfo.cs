/*
 * Serializable registration request for a XAML component: ComponentDetails plus XAML and diagram
 * text, an int integration context, a configuration Guid and a visual group Guid;
 * CreateXamlComponentInfo extends it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class RegisterXamlComponentInfo : ComponentDetails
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
