using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// The localizations of one resource, with the cultures they are to cover.
    /// </summary>
    [CollectionDataContract]
    public class ResourceLocalizationCollection<T> : List<ResourceLocalization<T>>
    {
        public ResourceLocalizationCollection()
        {
        }

        public ResourceLocalizationCollection(IEnumerable<ResourceLocalization<T>> localizations) : base(localizations)
        {
        }

        public int[] SupportedCultures { get; set; }
    }
}
