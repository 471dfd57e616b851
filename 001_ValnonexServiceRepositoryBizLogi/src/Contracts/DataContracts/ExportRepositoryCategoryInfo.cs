/*
 * Serializable export form of a category: id, name, description, icon and a Parent Guid; unlike
 * RepositoryCategory it has no IconUri.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class ExportRepositoryCategoryInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Icon { get; set; }

        [DataMember]
        public Guid Parent { get; set; }
    }
}
