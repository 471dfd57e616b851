/*
 * Describes a workflow (XAML) component as the service returns it. To the inherited component
 * fields it adds the current and released version records, an integration context and a workflow
 * configuration id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A workflow (XAML) component with its current and released versions.
    /// </summary>
    [DataContract]
    public class XamlComponentInfo : ComponentInfo
    {
        [DataMember]
        public XamlComponentVersionInfo CurrentVersion { get; set; }

        [DataMember]
        public XamlComponentVersionInfo ReleasedVersion { get; set; }

        [DataMember]
        public WorkflowIntegrationContext IntegrationContext { get; set; }

        [DataMember]
        public Guid WorkflowConfiguration { get; set; }
    }
}
