/*
 * Serializable base that RegisterBinaryComponentInfo, RegisterXamlComponentInfo,
 * UpdateXamlComponentInfo and ExportXamlComponentInfo inherit, each adding its own fields to
 * these.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The describing fields of a component that registration and creation share.
    /// </summary>
    [DataContract]
    public class ComponentDetails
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

        /// <summary>
        /// ComponentType is a [Flags] enum, so Type may hold a combination such as 1 | 2 = 3.
        /// </summary>
        [DataMember]
        public ComponentType Type { get; set; }
    }
}
