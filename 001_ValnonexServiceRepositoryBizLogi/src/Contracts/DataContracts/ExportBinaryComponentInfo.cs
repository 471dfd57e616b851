/*
 * Serializable export form of a binary component: it declares the describing fields of
 * ComponentDetails itself instead of inheriting them, and adds the implementing assembly's Guid
 * and type name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public class ExportBinaryComponentInfo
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

        /// <summary>
        /// Names the assembly by Guid only; RepositoryPackage carries assemblies in a separate list
        /// of ExportAssemblyInfo, each with its own Id.
        /// </summary>
        [DataMember]
        public Guid ImplementationAssemblyId { get; set; }

        [DataMember]
        public string ImplementationType { get; set; }
    }
}
