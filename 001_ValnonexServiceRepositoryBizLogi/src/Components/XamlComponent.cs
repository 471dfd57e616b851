/*
 * Extends the repository component data contract with the XAML definition, diagram, integration
 * context, workflow configuration id and localized resource sets, all serialized as data members
 * alongside the inherited fields.
 */
using System;
using System.Runtime.Serialization;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	[DataContract]
	public class XamlComponent : RepositoryComponent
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
		public WorkflowVisualStepLocalizedResourceSet VisualLocalizedResourceSet { get; set; }

		[DataMember]
		public XamlComponentVersionLocalizedResourceSet LocalizedStringsResource { get; set; }

		/// <summary>
		/// Group ID for workflow step in the visual editor
		/// </summary>
		[DataMember]
		public Guid VisualGroupId { get; set; }
		
	}
}
