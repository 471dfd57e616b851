/*
 * Serializable description of a repository component with id, names, icon, description, category
 * and type as data members; ToString dumps the public properties of the runtime type, so
 * subclasses such as XamlComponent show their added members too.
 */
using System;
using System.Runtime.Serialization;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	[DataContract]
	public class RepositoryComponent
	{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
        public string Title { get; set; }

		[DataMember]
        public string Icon { get; set; }

		[DataMember]
        public string Description { get; set; }

		[DataMember]
		public Guid CategoryId { get; set; }

		[DataMember]
		public ComponentType Type { get; set; }
		public override string ToString()
		{
			return this.PropertiesToString();
		}
	}
}
