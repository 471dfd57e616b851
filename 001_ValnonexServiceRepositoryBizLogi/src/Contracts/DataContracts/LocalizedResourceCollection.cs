/*
 * Serialized as a list of LocalizedResource items. The Add overload taking an entity reads
 * SupportedCultures at call time, so set it before adding. That overload returns the new item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>
    /// Localized resources of one set; an added resource without localizations gets an empty one
    /// for each supported culture.
    /// </summary>
    [CollectionDataContract]
    public class LocalizedResourceCollection<TResource, TLocalization> : List<LocalizedResource<TResource, TLocalization>>
        where TLocalization : new()
    {
        /// <summary>
        /// Not a data member; [CollectionDataContract] serializes only the list items, so this
        /// array does not survive serialization.
        /// </summary>
        public int[] SupportedCultures { get; set; }

        public LocalizedResource<TResource, TLocalization> Add(TResource entity, IEnumerable<ResourceLocalization<TLocalization>> localizations)
        {
            // The new item's localization list is given the same culture array.
            var resource = new LocalizedResource<TResource, TLocalization>(SupportedCultures) { Entity = entity };
            // Given localizations are taken as they are, even an empty sequence; only null
            // triggers the fill. Example: cultures [1, 2] with null yields two entries, each with
            // a new TLocalization; null SupportedCultures yields none.
            if (localizations != null)
                resource.ResourceLocalizations.AddRange(localizations);
            else
                resource.ResourceLocalizations.AddRange((SupportedCultures ?? new int[0]).Select(culture =>
                    new ResourceLocalization<TLocalization> { Culture = culture, Localization = new TLocalization() }));
            // Resolves to List<T>.Add with one argument, not to this two-argument overload.
            Add(resource);
            return resource;
        }
    }
}
