/*
 * Extends ComponentDetails with XAML and diagram strings, an integration context, a configuration
 * Guid and two localized resource sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A workflow as carried in an export package (its released version).
    /// </summary>
    [DataContract]
    public class ExportXamlComponentInfo : ComponentDetails
    {
        [DataMember]
        public string Xaml { get; set; }

        [DataMember]
        public string Diagram { get; set; }

        /// <summary>
        /// A plain int, not an enum, so the contract sets no allowed range.
        /// </summary>
        [DataMember]
        public int IntegrationContext { get; set; }

        [DataMember]
        public Guid WorkflowConfiguration { get; set; }

        [DataMember]
        public XamlComponentVersionLocalizedResourceSet Resources { get; set; }

        /// <summary>
        /// Where RegisterXamlComponentInfo carries a VisualGroupId Guid, this carries visual group
        /// data as a resource set.
        /// </summary>
        [DataMember]
        public WorkflowVisualStepLocalizedResourceSet VisualGroupInfo { get; set; }
    }
}
