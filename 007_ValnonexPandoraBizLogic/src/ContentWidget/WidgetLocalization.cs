/*
 * Keeps localization strings from the template repository in two shared cache dictionaries. One
 * holds each full string with its translations, keyed by id. The other records which culture ids
 * have already been bulk-loaded. Every read first loads the culture-neutral set and each culture
 * up the requested culture's parent chain, merges their translations into the cached entries, and
 * then filters the cache. Writes go to the repository first, then evict the affected entry and
 * read it back. Frontend strings are turned into nested JSON by splitting their dotted keys.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Dictionaries;
using Valnonex.Common.Extensions;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
	public class WidgetLocalization : IWidgetLocalization
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IContentWidgetTemplateRepository _templateRepository;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private IGlobalConfiguration _globalConfiguration;

		/// <summary>
		/// Holds both global and object-bound strings; LoadGlobal and LoadLocal just filter this
		/// one set.
		/// </summary>
		private readonly CacheObservableDictionary<Guid, LocalizationStringFull> _globalStringDic;
		/// <summary>
		/// Maps an lcid to a Lazy whose value runs that culture's bulk load once; -1 is the key
		/// used when no culture is given.
		/// </summary>
		private readonly CacheObservableDictionary<int, Lazy<bool>> _loadedLcids;

		public WidgetLocalization(IContentWidgetTemplateRepository templateRepository, ICacheProvider cacheProvider,
			IGlobalConfiguration globalSettings)
		{
			_templateRepository = templateRepository;
			_globalConfiguration = globalSettings;
			_globalStringDic =
				cacheProvider.CreateDictionary<Guid, LocalizationStringFull>("WidgetLocalization_GlobalStr");
			_loadedLcids = cacheProvider.CreateDictionary<int, Lazy<bool>>("WidgetLocalization_LoadedLcids");
		}

		public LocalizationString[] FindGlobal(string keyword, bool fullMatch) =>
			_templateRepository.FindGlobalStrings(keyword, fullMatch);

		public LocalizationStringFull[] LoadGlobal(int lcid) =>
			GetLocalizationInternal(lcid).Where(l => l.IsGlobalString).ToArray();

		public LocalizationStringFull[] LoadLocal(Guid objectId)
		{
			// Preloads every supported culture so the returned entries carry all their
			// translations; the filter then runs with lcid 9.
			foreach (int lcid in _globalConfiguration.SupportedCultures ?? Array.Empty<int>())
			{
				LoadAllNeededCultures(CultureInfo.GetCultureInfo(lcid));
			}

			return LoadLocal(objectId, 9);
		}

		public LocalizationStringFull[] LoadLocal(Guid objectId, int lcid) =>
			GetLocalizationInternal(lcid).Where(l => l.ObjectId == objectId).ToArray();

		/// <summary>
		/// Global strings with a frontend key only; among duplicate keys the first entry is kept,
		/// and the result is sorted by key.
		/// </summary>
		private IEnumerable<LocalizationStringFull> GetFrontendLocalization() => GetLocalizationInternal()
			.Where(l => !string.IsNullOrEmpty(l?.FrontendKey) && l.IsGlobalString)
			.DistinctBy(l => l.FrontendKey).OrderBy(o => o.FrontendKey);

		private IEnumerable<LocalizationStringFull> GetLocalizationInternal() =>
			GetLocalizationInternal(Thread.CurrentThread.CurrentCulture);

		private IEnumerable<LocalizationStringFull> GetLocalizationInternal(int lcid) =>
			GetLocalizationInternal(CultureInfo.GetCultureInfo(lcid));

		private IEnumerable<LocalizationStringFull> GetLocalizationInternal(CultureInfo culture)
		{
			LoadAllNeededCultures(culture);
			// Returns every cached non-null entry, not only the given culture's; the culture only
			// decides which loads must run first.
			return _globalStringDic.Select(s => s.Value).Where(w => w != null);
		}

		public JObject GetLoginLocalization()
		{
			return GetFrontendLocalizationJson(
					GetFrontendLocalization().Where(l =>
						l.FrontendKey.StartsWith("login.") || l.FrontendKey.StartsWith("signup."))) as
				JObject;
		}

		public object GetFrontendLocalizationJson()
		{
			return GetFrontendLocalizationJson(GetFrontendLocalization());
		}

		public object GetFrontendLocalizationJson(IEnumerable<LocalizationStringFull> localStrings)
		{
			CultureInfo myculture = Thread.CurrentThread.CurrentCulture;
			var currentLcid = myculture.LCID;
			var parentLcid = myculture.Parent.LCID;

			// Each key takes the translation for the exact current culture, then its parent's,
			// then the string's base Value.
			return GetJson(localStrings.Select(s =>
				new KeyValuePair<string, string>(s.FrontendKey, s.Translations?.FirstOrDefault(t => t.Lcid == currentLcid)
						?.Value ??
					s.Translations?.FirstOrDefault(t => t.Lcid == parentLcid)?.Value ?? s.Value)));
		}

		/// <summary>
		/// Builds nested objects by splitting keys at the first dot and recursing on the rest, e.g.
		/// "login.title" and "login.form.user" become {"login":{"title":…,"form":{"user":…}}}.
		/// </summary>
		private static JObject GetJson(IEnumerable<KeyValuePair<string, string>> list)
		{
			var root = new JObject();

			var grouped = list
					.Select(i => new { pair = i, key = i.Key })
					.Select(a => new
					{
						a.pair,
						parent = a.key.Contains('.') ? a.key.Split('.')[0] : a.key
					})
					.GroupBy(a => a.parent, a => a.pair)
					.Select(group => (IGrouping<string, KeyValuePair<string, string>>)group)
					.Select(g => new KeyValuePair<string, List<KeyValuePair<string, string>>>(g.Key, g.ToList()));

			foreach (var pair in grouped)
			{
				// A group holding a single undotted key becomes a plain string property. If
				// "login" and "login.title" both exist, the undotted key keeps its full name,
				// because IndexOf gives -1, so the child object is {"login":…,"title":…}.
				if (pair.Value.Count == 1 && !pair.Value[0].Key.Contains("."))
				{
					root[pair.Key] = pair.Value[0].Value;
				}
				else
				{
					var round = pair.Value.Select(k => new KeyValuePair<string, string>(
								k.Key.Substring(k.Key.IndexOf(".", StringComparison.InvariantCulture) + 1), k.Value));
					var jobj = GetJson(round);

					if (root.Children().Any(c => c.Path == pair.Key))
					{
						root.Merge(jobj);
					}
					else
					{
						root[pair.Key] = jobj;
					}
				}
			}

			return root;
		}

		/// <summary>
		/// Global strings go through CreateGlobal; other strings are linked to the template or
		/// instance and get their key from the repository. Both paths then go through UpdateString,
		/// which persists translations and refreshes the cache.
		/// </summary>
		public void CreateLocalizationString(LocalizationStringFull loc, Guid? templateId, Guid? widgetInstanceId)
		{
			if (loc.IsGlobalString)
			{
				CreateGlobal(loc);
			}
			else
			{
				loc.Key = _templateRepository.AddLocalizationString(loc, templateId, widgetInstanceId);
			}

			UpdateString(loc);
		}

		public Guid CreateGlobal(LocalizationString loc)
		{
			Guard.NullArgument(loc, nameof(loc));
			// Throws before anything is written if the string lacks a frontend key and a global
			// string with exactly the same value exists.
			CheckAmbiguity(loc);
			var id = _templateRepository.AddGlobalString(loc);
			loc.Key = id;
			GetLocalString(loc.Key); //Creating a cached entry of the LocalizationString 
			return loc.Key;
		}

		public bool DeleteGlobal(Guid key)
		{
			// Deletion is refused, returning false, while any usage of the string is recorded.
			if (_templateRepository.FindLocalizationStringUsage(key).Any())
			{
				return false;
			}

			_templateRepository.DeleteGlobalString(key);
			RemoveStringFromCache(key);
			return true;
		}

		public void UpdateString(LocalizationStringFull loc)
		{
			Guard.NullArgument(loc, nameof(loc));
			// Null translations become an empty array before persisting, so later Translations
			// queries on this entry do not hit null.
			loc.Translations ??= Array.Empty<LocalizationStringValue>();
			_templateRepository.UpdateLocalizationString(loc);
			// Eviction comes first so that GetLocalString's GetOrAdd fetches the stored version.
			// The culture bulk loads are already marked done, so they do not run again.
			RemoveStringFromCache(loc.Key);
			GetLocalString(loc.Key); //Creating a cached entry of the LocalizationString 
		}

		private void RemoveStringFromCache(Guid id)
		{
			_globalStringDic.TryRemove(id, out var _);
		}

		private void CheckAmbiguity(LocalizationString loc)
		{
			if (!string.IsNullOrEmpty(loc.FrontendKey))
			{
				return;
			}

			var strings = _templateRepository.FindGlobalStrings(loc.Value, true);

			if (strings.Length > 0)
			{
				throw new PandoraException(
					"Localization String with value '{0}' already exists. Provide Description to avoid ambiguity",
					loc.Value);
			}
		}

		public string GetLocalString(Guid id, CultureInfo culture = null)
		{
			var currentCulture = culture ?? Thread.CurrentThread.CurrentCulture;
			var locString = GetLocalizationStringFull(id, currentCulture);

			// Only the culture, its parent and its grandparent are considered, and the match with
			// the largest Lcid wins. With no match it falls back to the base Value, then to an
			// empty string.
			return locString?.Translations.Where(f =>
					f.Lcid == currentCulture.LCID || f.Lcid == currentCulture.Parent.LCID ||
					f.Lcid == currentCulture.Parent.Parent.LCID)
				.OrderByDescending(o => o.Lcid)
				.FirstOrDefault()?.Value ?? locString?.Value ?? "";
		}

		public void UpdateCache(Changes<LocalizationString> updatedLocalizations)
		{
			// Deleted and updated strings are handled alike: each is re-read, and it is dropped
			// from the cache if the repository no longer returns it.
			updatedLocalizations.ForDelete.ForEach(f => UpdateCache(f.Key));
			updatedLocalizations.ForUpdate.ForEach(f => UpdateCache(f.Key));
		}

		private void UpdateCache(Guid id)
		{
			_globalStringDic.TryRemove(id, out var _);
			var locString = _templateRepository.GetLocalizationString(id);
			if (locString != null)
			{
				_globalStringDic.TryAdd(id, locString);
			}
		}

		private LocalizationStringFull GetLocalizationStringFull(Guid id, CultureInfo cultureInfo)
		{
			LoadAllNeededCultures(cultureInfo);
			// Fetches a single string that no bulk load brought in.
			return _globalStringDic.GetOrAdd(id, _ => _templateRepository.GetLocalizationString(id));
		}

		private void LoadAllNeededCultures(CultureInfo cultureInfo)
		{
			LoadStringsForCulture();
			LoadStringsForCultureHierarchy(cultureInfo);
		}

		private void LoadStringsForCultureHierarchy(CultureInfo cultureInfo)
		{
			// Walks from the culture up to, but not including, the invariant culture; "de-AT"
			// loads de-AT, then de, and stops.
			do
			{
				LoadStringsForCulture(cultureInfo); //localization for current detected culture
				cultureInfo = cultureInfo.Parent;
			} while (!string.IsNullOrEmpty(cultureInfo.Name)); //invariant culture goes lcid with value 127
		}

		private bool LoadStringsForCulture(CultureInfo cultureInfo = null)
		{
			// With PublicationOnly, concurrent first callers may each run the loader, and only one
			// result is kept. A load that throws is not cached, so the next call tries it again.
			return _loadedLcids.GetOrAdd(cultureInfo?.LCID ?? -1,
				lcid => new Lazy<bool>(() =>
				{
					var locs = _templateRepository.GetAllLocalizationStrings(lcid);

					foreach (var locString in locs)
					{
						// The first culture to load a string stores its object. Later cultures
						// union their translations into that same cached instance.
						_globalStringDic.AddOrUpdate(locString.Key, locString, (_, oldLocString) =>
						{
							oldLocString.Translations = oldLocString.Translations.Union(locString.Translations)
								.ToArray();
							return oldLocString;
						});
					}

					return true;
				}, LazyThreadSafetyMode.PublicationOnly)).Value;
		}

		public LocalizationStringFull GetLocalizationString(string key)
		{
			var locStringId = ParseLocalizationStringKey(key);
			return _templateRepository.GetLocalizationString(locStringId);
		}

		public Guid GetLocalizationStringPreviewWidget(string key)
		{
			var locStringId = ParseLocalizationStringKey(key);
			return _templateRepository.GetArbitraryWidgetWithLocalizationString(locStringId);
		}

		private static Guid ParseLocalizationStringKey(string key)
		{
			// Keys must be Guid text; anything else throws a PandoraException instead of querying
			// the repository.
			if (!Guid.TryParse(key, out Guid locStringId)) throw new PandoraException("Undefined format of the Localization string key {0}", key);
			return locStringId;
		}
	}
}
