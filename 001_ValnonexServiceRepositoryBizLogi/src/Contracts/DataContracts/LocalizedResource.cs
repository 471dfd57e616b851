using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// A resource with its localizations, one per culture.
    /// </summary>
    [DataContract]
    public class LocalizedResource<TResource, TLocalization>
    {
        [DataMember]
        public TResource Entity { get; set; }

        [DataMember]
        public ResourceLocalizationCollection<TLocalization> ResourceLocalizations { get; set; }

        public LocalizedResource()
        {
            ResourceLocalizations = new ResourceLocalizationCollection<TLocalization>();
        }

        /// <summary>
        /// The localizations are to cover the given cultures.
        /// </summary>
        public LocalizedResource(int[] cultures) : this()
        {
            ResourceLocalizations.SupportedCultures = cultures;
        }
    }
}
