/*
 * Serializable update of a XAML component: ComponentDetails plus XAML, diagram, integration
 * context and configuration Guid; unlike RegisterXamlComponentInfo it carries no VisualGroupId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// Changes to a checked-out working copy.
    /// </summary>
    [DataContract]
    public class UpdateXamlComponentInfo : ComponentDetails
    {
        [DataMember]
        public string Xaml { get; set; }

        [DataMember]
        public string Diagram { get; set; }

        [DataMember]
        public int IntegrationContext { get; set; }

        [DataMember]
        public Guid WorkflowConfiguration { get; set; }
    }
}
