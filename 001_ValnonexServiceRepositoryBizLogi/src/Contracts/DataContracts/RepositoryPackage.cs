/*
 * Serializable package of four lists: categories, XAML components, assemblies and binary
 * components, each in its export contract type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The content of an import/export package.
    /// </summary>
    [DataContract]
    public class RepositoryPackage
    {
        [DataMember]
        public List<ExportRepositoryCategoryInfo> Categories { get; set; }

        [DataMember]
        public List<ExportXamlComponentInfo> XamlComponents { get; set; }

        [DataMember]
        public List<ExportAssemblyInfo> Assemblies { get; set; }

        [DataMember]
        public List<ExportBinaryComponentInfo> BinaryComponents { get; set; }

        /// <summary>
        /// Starts every list empty, so code building a package can add at once.
        /// DataContractSerializer does not run constructors, so a received package whose data lacks
        /// a list leaves that property null.
        /// </summary>
        public RepositoryPackage()
        {
            Categories = new List<ExportRepositoryCategoryInfo>();
            XamlComponents = new List<ExportXamlComponentInfo>();
            Assemblies = new List<ExportAssemblyInfo>();
            BinaryComponents = new List<ExportBinaryComponentInfo>();
        }
    }
}
