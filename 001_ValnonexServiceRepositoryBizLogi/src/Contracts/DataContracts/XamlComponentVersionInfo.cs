/*
 * Describes one stored version of a workflow component, pairing its number, state and change
 * records with links to its XAML and diagram. The Version property has no DataMember, so it is not
 * serialized; it is rebuilt from the two numbers on each read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// One version of a workflow (XAML) component.
    /// </summary>
    [DataContract]
    public class XamlComponentVersionInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid ComponentId { get; set; }

        [DataMember]
        public string Diagram { get; set; }

        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Together with MinorVersion this forms Version; for example, 2 and 5 give 2.5.
        /// System.Version throws ArgumentOutOfRangeException if either number is negative.
        /// </summary>
        [DataMember]
        public int MajorVersion { get; set; }

        [DataMember]
        public int MinorVersion { get; set; }

        [DataMember]
        public ComponentVersionState State { get; set; }

        [DataMember]
        public ChangeInfo Created { get; set; }

        [DataMember]
        public ChangeInfo Published { get; set; }

        [DataMember]
        public string XamlUri { get; set; }

        [DataMember]
        public string DiagramUri { get; set; }

        /// <summary>
        /// The version as major.minor.
        /// </summary>
        public Version Version => new Version(MajorVersion, MinorVersion);
    }
}
