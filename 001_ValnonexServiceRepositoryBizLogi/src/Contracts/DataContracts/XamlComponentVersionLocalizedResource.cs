/*
 * Holds one localized string of a workflow version, adding the owning version id to the inherited
 * resource. The cultures constructor passes its array straight to the base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A localized string of one workflow version.
    /// </summary>
    [DataContract]
    public class XamlComponentVersionLocalizedResource : LocalizedResource<StringResource, StringResourceLocalization>
    {
        [DataMember]
        public Guid VersionId { get; set; }

        public XamlComponentVersionLocalizedResource()
        {
        }

        public XamlComponentVersionLocalizedResource(int[] cultures) : base(cultures)
        {
        }
    }
}
