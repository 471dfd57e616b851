/*
 * Serves control descriptors (with properties, parent names and styles) read from the repository,
 * caching one bucket per thread-culture LCID. The LCID 9 bucket is built straight from the
 * repository. Any other LCID starts from copies of that bucket's descriptors, applies translated
 * titles and descriptions, and then rebuilds the flattened set. The flattened ("Full") set holds
 * copies of each descriptor whose Properties also include those found through its Inherits names.
 * Styles are cached apart under one key, and with no cache provider every call reads the
 * repository again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Common.Collections;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.HubStructure;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public class ControlDescriptorService : IControlDescriptorService, IControlDescriptorGetter
    {
        private readonly IControlDescriptorRepository _repository;
        private readonly IDataLocalizationRepository _dataLocalizationRepository;
        private readonly IDependencyResolver _resolver;
        /// <summary>
        /// Keyed by LCID; stays null when no cache provider is given.
        /// </summary>
        private readonly ICollectionCache<int, ControlDescriptorCacheBucket> _controlDescriptorsCache;
        /// <summary>
        /// Holds a single entry under the key "Styles"; null without a cache provider.
        /// </summary>
        private readonly ICollectionCache<string, ControlDescriptorStyle[]> _stylesCache;

        public ControlDescriptorService(IControlDescriptorRepository controlDescriptorRepository, ICacheProvider cacheProvider, IDataLocalizationRepository dataLocalizationRepository, IDependencyResolver resolver)
        {
            _repository = controlDescriptorRepository;
            _dataLocalizationRepository = dataLocalizationRepository;
            _resolver = resolver;

            // A null provider leaves both caches null, so GetOrAddBucket runs its factory and
            // GetControlDescriptorStyles queries the repository on every call.
            if (cacheProvider == null)
                return;

            _controlDescriptorsCache = cacheProvider.Create<int, ControlDescriptorCacheBucket>("ControlDescriptors");
            _stylesCache = cacheProvider.Create<string, ControlDescriptorStyle[]>("ControlDescriptorStyles");
        }

        public ControlDescriptor[] GetDescriptors()
        {
            return GetBaseDescriptorsInternal().Full;
        }

        public ControlDescriptor[] GetBaseDescriptors()
        {
            return GetBaseDescriptorsInternal().Base;
        }

        public ControlDescriptors GetFullDescriptors()
        {
            return GetBaseDescriptorsInternal();
        }

        private ControlDescriptors GetBaseDescriptorsInternal()
        {
            // The current thread culture picks the bucket, e.g. LCID 1031 misses its own entry on
            // first use and is then built from the LCID 9 bucket.
            var lcid = Thread.CurrentThread.CurrentCulture.LCID;
            var cacheDescriptor = GetOrAddBucket(lcid, () =>
            {
                if (lcid != 9)  // Do not return translations for English
                {
                    // The LCID 9 bucket is fetched or built once and shared; ThreadSafeCopy copies
                    // its descriptors so the localization below works on the copies instead of the
                    // arrays cached for LCID 9.
                    var bucket = GetOrAddBucket(9, () =>
                    {
                        Dictionary<Guid, ControlDescriptor> baseDescriptors;
                        ILookup<Guid, ControlPropertyDescriptor> propertyDescriptors;
                        ILookup<Guid, string> inheritanceMap;
                        // Descriptors, properties and the inheritance map are read inside the
                        // invariant-culture context, which ends with the using block; the two
                        // localization reads below run outside it.
                        using (_resolver.Get<IInvariantCultureContext>())
                        {
                            baseDescriptors = GetAllDescriptors();
                            propertyDescriptors = GetAllPropertyDescriptors();
                            inheritanceMap = GetDescriptorInheritanceMap();
                        }

                        var controlDescriptorsLocalization = GetAllDescriptorsLocalization();
                        var controlDescriptorPropertiesLocalization = GetAllPropertyDescriptorsLocalization();
                        foreach (var d in baseDescriptors)
                        {
                            // A lookup returns an empty sequence for a missing key, so descriptors
                            // with no properties or parents get empty arrays, not null.
                            d.Value.Properties = propertyDescriptors[d.Key].ToArray();
                            d.Value.Inherits = inheritanceMap[d.Value.Id].ToArray();
                        }

                        // Base order comes from Position; the Full array keeps this order because
                        // AddInheritedData maps element by element.
                        var orderedBaseDescriptors = baseDescriptors.Values.OrderBy(x => x.Position).ToArray();
                        var cachebucket = new ControlDescriptorCacheBucket
                        {
                            ControlDescriptors = orderedBaseDescriptors,
                            FullDescriptors = AddInheritedData(orderedBaseDescriptors),
                            ControlDescriptorsLocalization = controlDescriptorsLocalization,
                            ControlDescriptorPropertiesLocalization = controlDescriptorPropertiesLocalization
                        };

                        return cachebucket;
                    }).ThreadSafeCopy();

                    // Titles and descriptions on the copies are replaced with translations for the
                    // current culture where one exists.
                    LocalizeControlDescriptors(bucket);
                    // ThreadSafeCopy leaves FullDescriptors unset, so they must be rebuilt here;
                    // doing it after localization makes the flattened properties carry the
                    // translated titles.
                    bucket.FullDescriptors = AddInheritedData(bucket.ControlDescriptors);

                    return bucket;
                }

                // This branch runs only for LCID 9 and builds the bucket the same way as the
                // nested factory above, with no localization applied.
                Dictionary<Guid, ControlDescriptor> fetchedBaseDescriptors;
                ILookup<Guid, ControlPropertyDescriptor> fetchedPropertyDescriptors;
                ILookup<Guid, string> fetchedInheritanceMap;
                using (_resolver.Get<IInvariantCultureContext>())
                {
                    fetchedBaseDescriptors = GetAllDescriptors();
                    fetchedPropertyDescriptors = GetAllPropertyDescriptors();
                    fetchedInheritanceMap = GetDescriptorInheritanceMap();
                }

                var fetchedControlDescriptorsLocalization = GetAllDescriptorsLocalization();
                var fetchedControlDescriptorPropertiesLocalization = GetAllPropertyDescriptorsLocalization();


                foreach (var d in fetchedBaseDescriptors)
                {
                    d.Value.Properties = fetchedPropertyDescriptors[d.Key].ToArray();
                    d.Value.Inherits = fetchedInheritanceMap[d.Value.Id].ToArray();
                }

                var fetchedOrderedBaseDescriptors = fetchedBaseDescriptors.Values.OrderBy(x => x.Position).ToArray();
                var fetchedCachebucket = new ControlDescriptorCacheBucket
                {
                    ControlDescriptors = fetchedOrderedBaseDescriptors,
                    FullDescriptors = AddInheritedData(fetchedOrderedBaseDescriptors),
                    ControlDescriptorsLocalization = fetchedControlDescriptorsLocalization,
                    ControlDescriptorPropertiesLocalization = fetchedControlDescriptorPropertiesLocalization
                };
                return fetchedCachebucket;
            });

            // The cached arrays are returned as they are, so callers share them with every later
            // call for the same LCID.
            return new ControlDescriptors { Base = cacheDescriptor.ControlDescriptors, Full = cacheDescriptor.FullDescriptors };
        }

        /// <summary>
        /// The factory runs only on a cache miss when a cache exists; otherwise it runs on every
        /// call.
        /// </summary>
        private ControlDescriptorCacheBucket GetOrAddBucket(int lcid, Func<ControlDescriptorCacheBucket> factory) =>
            _controlDescriptorsCache != null ? _controlDescriptorsCache.AddOrGetExisting(lcid, () => factory()) : factory();

        private static void LocalizeControlDescriptors(ControlDescriptorCacheBucket cacheBucket)
        {
            foreach (var c in cacheBucket.ControlDescriptors)
            {
                // Localizations are keyed by descriptor Id; with no entry, or no usable
                // translation, the existing text stays.
                if (cacheBucket.ControlDescriptorsLocalization.TryGetValue(c.Id, out LocalizationDataAttribute[] classAttributesLocalizations))
                {
                    c.Title = GetAttributeLocalization(classAttributesLocalizations, "Title") ?? c.Title;
                    c.Description = GetAttributeLocalization(classAttributesLocalizations, "Description") ?? c.Description;
                }

                foreach (var p in c.Properties)
                {
                    if (cacheBucket.ControlDescriptorPropertiesLocalization.TryGetValue(p.Id, out LocalizationDataAttribute[] propertyAttributesLocalizations))
                        p.Title = GetAttributeLocalization(propertyAttributesLocalizations, "Title") ?? p.Title;
                }
            }
        }

        /// <summary>
        /// Finds the named attribute case-insensitively, then prefers a translation for the exact
        /// culture LCID and falls back to the parent culture's LCID. E.g. a culture of LCID 1031
        /// with parent LCID 7 takes an entry for 1031 first, else one for 7, else null.
        /// </summary>
        private static string GetAttributeLocalization(IEnumerable<LocalizationDataAttribute> localizations, string attributeName)
        {
            var attribute = localizations.FirstOrDefault(x => string.Equals(x.AttributeName, attributeName, StringComparison.OrdinalIgnoreCase));
            if (attribute?.Translations == null)
                return null;

            var translation = attribute.Translations.FirstOrDefault(x => x.Lcid == Thread.CurrentThread.CurrentCulture.LCID)
                ?? attribute.Translations.FirstOrDefault(x => x.Lcid == Thread.CurrentThread.CurrentCulture.Parent.LCID);

            // An empty translation counts as missing, so the caller's ?? keeps the original text.
            return translation?.Value == string.Empty ? null : translation?.Value;
        }

        /// <summary>
        /// Asks for Title and Description on descriptors; the result is keyed by descriptor Id.
        /// </summary>
        private IDictionary<Guid, LocalizationDataAttribute[]> GetAllDescriptorsLocalization() =>
            _dataLocalizationRepository.GetLocalization("PDRControlDescriptorClassBase", new[] { "Title", "Description" });

        /// <summary>
        /// Only Title is asked for on properties; the result is keyed by property Id.
        /// </summary>
        private IDictionary<Guid, LocalizationDataAttribute[]> GetAllPropertyDescriptorsLocalization() =>
            _dataLocalizationRepository.GetLocalization("PDRControlDescriptorClassProperty", new[] { "Title" });

        /// <summary>
        /// Each descriptor gets the styles whose ControlDescriptorId matches its Id, by a scan over
        /// the full style list per descriptor.
        /// </summary>
        public Dictionary<Guid, ControlDescriptor> GetAllDescriptors()
        {
            var descriptors = _repository.GetAllDescriptors();
            var styles = GetControlDescriptorStyles();
            foreach (var descriptor in descriptors.Values)
            {
                descriptor.Styles = styles.Where(s => s.ControlDescriptorId == descriptor.Id).ToArray();
            }

            return descriptors;
        }

        /// <summary>
        /// Only the cached path turns a null repository result into an empty array; the uncached
        /// path returns the repository value unchanged.
        /// </summary>
        public ControlDescriptorStyle[] GetControlDescriptorStyles() =>
            _stylesCache != null ? _stylesCache.AddOrGetExisting("Styles", () => _repository.GetControlDescriptorStyles()) ?? Array.Empty<ControlDescriptorStyle>() : _repository.GetControlDescriptorStyles();

        public ILookup<Guid, ControlPropertyDescriptor> GetAllPropertyDescriptors()
        {
            return _repository.GetAllPropertyDescriptors();
        }

        public ILookup<Guid, string> GetDescriptorInheritanceMap() => _repository.GetDescriptorInheritanceMap();

        /// <summary>
        /// After clearing, the next descriptor request rebuilds the LCID 9 bucket and any localized
        /// bucket from the repository.
        /// </summary>
        public void ClearCache()
        {
            _controlDescriptorsCache?.Clear();
            ClearStylesCache();
        }

		public void ClearStylesCache() => _stylesCache?.Clear();

        /// <summary>
        /// Works on a copy so the base descriptor keeps only its own properties while the copy gets
        /// the merged list.
        /// </summary>
        private static ControlDescriptor AddAncestorsProperties(ControlDescriptor controlDescriptor, ControlDescriptor[] baseDescriptors)
        {
            var descriptor = controlDescriptor.Copy();
            descriptor.Properties = GetAllProperties(controlDescriptor, baseDescriptors).ToArray();
            return descriptor;
        }

        /// <summary>
        /// Own properties come first, then for each Inherits name in order: the parent's own
        /// properties, then its full recursive set, adding any property only when no earlier one
        /// has the same Name. E.g. C {x} inherits B {x,y}, and B inherits A {z}: the result is x
        /// (from C), y, z.
        /// </summary>
        private static List<ControlPropertyDescriptor> GetAllProperties(ControlDescriptor controlDescriptor, ControlDescriptor[] baseDescriptors)
        {
            var properties = controlDescriptor.Properties?.ToList() ?? new List<ControlPropertyDescriptor>();
            // An Inherits array holding a single empty string is treated the same as having no
            // parents.
            if (controlDescriptor.Inherits == null || controlDescriptor.Inherits.Length == 0 || (controlDescriptor.Inherits.Length == 1 && controlDescriptor.Inherits[0] == string.Empty))
                return properties;

            // Names are matched to descriptor Name with ordinal comparison; unknown names are
            // dropped, and a parent whose Properties is null is skipped together with its own
            // ancestors.
            var inheritedDescriptors = controlDescriptor.Inherits
                .Select(i => baseDescriptors.FirstOrDefault(d => string.Equals(d.Name, i)))
                .Where(descriptor => descriptor?.Properties != null)
                .ToArray();
            foreach (var inheritedDescriptor in inheritedDescriptors)
            {
                foreach (var property in inheritedDescriptor.Properties.Where(p => properties.All(pp => pp.Name != p.Name)))
                    properties.Add(property);

                // Recursing pulls in properties from grandparents and further up, still subject to
                // the first-name-wins rule.
                foreach (var propertyDescriptor in GetAllProperties(inheritedDescriptor, baseDescriptors).Where(propertyDescriptor => properties.All(pp => pp.Name != propertyDescriptor.Name)))
                    properties.Add(propertyDescriptor);
            }

            return properties;
        }

        /// <summary>
        /// Each descriptor is flattened against the whole array passed in, so parents outside that
        /// array are never found.
        /// </summary>
        public ControlDescriptor[] AddInheritedData(ControlDescriptor[] baseControls) => baseControls
            .Select(descriptor => AddAncestorsProperties(descriptor, baseControls))
            .ToArray();

        public ControlPropertyInfo[] GetProperties(Guid[] controlIds) => _repository.GetProperties(controlIds);

        /// <summary>
        /// Holds one culture's ordered base descriptors, their flattened copies, and the raw
        /// localization dictionaries used to translate them.
        /// </summary>
        private sealed class ControlDescriptorCacheBucket
        {
            public ControlDescriptor[] ControlDescriptors { get; set; }

            public ControlDescriptor[] FullDescriptors { get; set; }

            public IDictionary<Guid, LocalizationDataAttribute[]> ControlDescriptorsLocalization { get; set; }

            public IDictionary<Guid, LocalizationDataAttribute[]> ControlDescriptorPropertiesLocalization { get; set; }

            /// <summary>
            /// Copies each descriptor through Copy, leaves FullDescriptors null for the caller to
            /// rebuild, and keeps the same localization dictionary instances.
            /// </summary>
            public ControlDescriptorCacheBucket ThreadSafeCopy() => new ControlDescriptorCacheBucket
            {
                ControlDescriptors = ControlDescriptors.Select(s => s.Copy()).ToArray(),
                ControlDescriptorsLocalization = ControlDescriptorsLocalization,
                ControlDescriptorPropertiesLocalization = ControlDescriptorPropertiesLocalization
            };
        }
    }
}
