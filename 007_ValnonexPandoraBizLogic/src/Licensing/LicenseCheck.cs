/*
 * Filters collections of licensed items down to those the license provider allows, and caches each
 * answer per item. FilterLicensedItems maps the element type to a license key string. It keeps the
 * items that skip checking or pass IsLicensed, and for navigation types it filters each navigation
 * item's children in place, recursively. IsLicensed answers from a shared concurrent cache keyed
 * by item id and license key, and asks the provider again only when the provider's version differs
 * from the cached one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.Licensing;

namespace Valnonex.Pandora.BizLogic.Licensing
{
    public class LicenseCheck : ILicenseCheck
    {
        /// <summary>
        /// Maps element types to license key strings. A requested type matches an entry when it is
        /// that type or derives from it. The widget view key is lowercased to "widgetview".
        /// </summary>
        private static readonly Dictionary<Type, string> LicenseKeys = new Dictionary<Type, string>
        {
            { typeof(WidgetCacheItem), "widget" },
            { typeof(ActionInfo), "action" },
            { typeof(ApplicationItem), "application" },
            { typeof(ContentWidgetViewInfo), "widgetView".ToLowerInvariant() },
            { typeof(LayoutItemBase), "container" },
            { typeof(NavigationItemBase), "navigation" }
        };

        private readonly ILicenseProvider _licenseProvider;
        /// <summary>
        /// Cache of provider answers per id and key, each stored with the provider version it was
        /// obtained under.
        /// </summary>
        private readonly ConcurrentDictionary<LicenseStruct, Tuple<int, bool>> _licensedItems =
            new ConcurrentDictionary<LicenseStruct, Tuple<int, bool>>();

        public LicenseCheck(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public IEnumerable<T> FilterLicensedItems<T>(IEnumerable<T> items) where T : ILicensedItem
        {
            if (items == null)
            {
                return Array.Empty<T>();
            }

            var itemList = items.ToList();
            if (!itemList.Any())
            {
                return Array.Empty<T>();
            }

            // With no matching entry, FirstOrDefault yields a default pair whose Value is null,
            // which triggers the exception. If several entries match, the first one enumerated
            // wins.
            var key = LicenseKeys.FirstOrDefault(k => k.Key.IsAssignableFrom(typeof(T))).Value
                      ?? throw new Exception("No licensing information for " + typeof(T).FullName);

            var licensedItems = itemList
                .Where(item => item.SkipLicenseChecking || IsLicensed(key, item.Id, _licenseProvider.Version))
                .ToArray();

            if (typeof(NavigationItemBase).IsAssignableFrom(typeof(T)))
            {
                foreach (var item in licensedItems)
                {
                    if (item is NavigationItem navigationItem && navigationItem.Children != null)
                    {
                        // Children are replaced by their filtered array, so the passed-in items
                        // are modified. The recursion looks up the key for the children's own
                        // element type.
                        navigationItem.Children = FilterLicensedItems(navigationItem.Children).ToArray();
                    }
                }
            }

            return licensedItems;
        }

        private bool IsLicensed(string type, Guid id, int version)
        {
            var licenseKey = new LicenseStruct(id, type);
            // A cached entry counts only if it was stored under the current version. For example,
            // an entry cached at version 3 is ignored once the provider reports 4, and the fresh
            // answer overwrites it.
            if (_licensedItems.TryGetValue(licenseKey, out var cached) && cached.Item1 == version)
            {
                return cached.Item2;
            }

            var isLicensed = _licenseProvider.IsLicensed(type, id);
            // Concurrent callers that miss the cache may both query the provider; the last write
            // wins.
            _licensedItems[licenseKey] = new Tuple<int, bool>(version, isLicensed);
            return isLicensed;
        }

        /// <summary>
        /// Cache key combining id and license key. Equality compares both parts, and the hash
        /// tolerates a null type.
        /// </summary>
        private readonly struct LicenseStruct : IEquatable<LicenseStruct>
        {
            private readonly Guid _id;
            private readonly string _type;

            public LicenseStruct(Guid id, string type)
            {
                _id = id;
                _type = type;
            }

            public bool Equals(LicenseStruct other)
            {
                return _id == other._id && _type == other._type;
            }

            public override bool Equals(object obj)
            {
                return obj != null && Equals((LicenseStruct)obj);
            }

            public override int GetHashCode()
            {
                return (_id.GetHashCode() * 397) ^ (_type?.GetHashCode() ?? 0);
            }

            public override string ToString()
            {
                return $"{_type}_{_id}";
            }
        }
    }
}
