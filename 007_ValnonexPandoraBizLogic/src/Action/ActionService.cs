/*
 * Serves the catalog of actions loaded from the entity action repository, filtering them by entity
 * type, audience, workspace and license, and translating their texts for the current thread
 * culture. Every read goes through GetAllActions, which keeps the full list both as an array and
 * as an id-keyed dictionary; rebuilding that list also drops the cached localization so both
 * reload together. CheckAction tests objects against an action's state filter one type at a time.
 * For selections of 100 or more objects it stores their ids under a new Guid, and
 * GetCheckedObjectIds hands that list back once. Without a cache provider, loads go straight to
 * the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Common.Cache;
using Valnonex.Common.Collections;
using Valnonex.Common.DomainModel;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Contracts.Search;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.BizLogic.FacadeLogging;
using Valnonex.Pandora.BizLogic.Licensing;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Action;
using Valnonex.Pandora.Contracts.Catalog;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.License;
using Valnonex.Pandora.Contracts.Reporting;
using Valnonex.Pandora.Contracts.SearchService;
using Valnonex.Pandora.Contracts.ServiceCatalog;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Pandora.Persistence.Contracts.ServiceDesk;
using Valnonex.WebApi.Contracts.Http;
using talnerex.SPS.DataLayer;
using Valnonex.Pandora.Contracts.Security;


using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.Action
{
	public class ActionService : IActionService
	{
        private readonly IEntityActionRepository _repository;
        private readonly ICollectionCache<string, CacheItem> _actionsCache;
        private readonly ICollectionCache<string, Dictionary<Guid, LocalizationDataAttribute[]>> _actionsLocalizationCache;
        private readonly ICollectionCache<Guid, Guid[]> _actionsCheckedobjectIdsCache;
        private readonly IAudienceManager _audienceManager;
        private readonly IDependencyResolver _resolver;
        private readonly ISchemaService _schemaService;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IWorkspaceService _workspaceService;
        private const string ActionCacheKey = "Actions";
        private const string ActionLocalizationCacheKey = "ActionsLocalization";
        public const string ActionCustomReportsFolderPrefix = "SSRSCustomReportsFolder_";
        private const string FilterByWebService = "service";
        /// <summary>
        /// Joined with FilterByWebService as "service_" plus this id to form the type string that
        /// GetActionsWithCustomReportsFolder filters on.
        /// </summary>
        private const string ServiceReportId = "a65560c8-12c3-e811-b696-d43d7e57185c";
        private readonly ICollectionCache<string, IEnumerable<ActionData>> _actionCustomReportsFolderCache;
        private const string ActionCustomReportsFolderCacheKey = "ActionCustomReportsFolder";

		/// <summary>
		/// Holds the same actions in two shapes: the array, in repository order, for filtering, and
		/// the dictionary for lookup by id.
		/// </summary>
		private class CacheItem
		{
            public Dictionary<Guid, ActionData> Dictionary { get; }
            public ActionData[] Array { get; }
			public CacheItem(Dictionary<Guid, ActionData> dictionary, ActionData[] array)
			{
				Dictionary = dictionary;
				Array = array;
			}
		}

		public ActionService(IEntityActionRepository repository, ICacheProvider cacheProvider, IPandoraUserProfile userProfile, IAudienceManager audienceManager, ILicenseCheck licenseCheck, IDependencyResolver resolver, ISchemaService schemaService, IWorkspaceService workspaceService)
		{
            _repository = repository;
            _audienceManager = audienceManager;
            _resolver = resolver;
            _schemaService = schemaService;
            LicenseCheck = licenseCheck;
            _userProfile = userProfile;
            _workspaceService = workspaceService;

			// With no provider every cache field stays null; each use of them is null-checked and
			// falls back to a direct repository load or a no-op.
			if (cacheProvider == null)
				return;

            _actionsCache = cacheProvider.Create<string, CacheItem>("ActionsCache");
            _actionsLocalizationCache = cacheProvider.Create<string, Dictionary<Guid, LocalizationDataAttribute[]>>("ActionsLocalizationCache");
            _actionCustomReportsFolderCache = cacheProvider.Create<string, IEnumerable<ActionData>>("ActionCustomReportsFolderCache");
            _actionsCheckedobjectIdsCache = cacheProvider.Create<Guid, Guid[]>("ActionsCheckedObjectIdsCache", 900);
		}

		public EntityActionInfo[] GetActions(ActionsContext context)
		{
            Guard.NullArgument(context, nameof(context));

            // Only an EntityActionsContext carries types; any other context gives an empty list,
            // which skips type filtering, so only audience and license narrow the result.
            var types = context is EntityActionsContext action ? action.Types : Array.Empty<string>();

            var actions = GetActionsByTypes(types);
            var projectedActions = actions.ProjectedAs<EntityActionInfo>();

            return LicenseCheck.FilterLicensedItems(projectedActions).ToArray();
		}

		public ActionInfo GetAction(Guid actionId)
		{
            return GetRawAction(actionId);
		}

		private ActionData GetRawAction(Guid actionId)
		{
		    // An unknown id yields null, which GetAction passes on unchanged.
		    return GetAllActions().Dictionary.TryGetValue(actionId, out ActionData data) ? data : null;
		}

		public ActionCheckStatus CheckAction(Guid actionId, EntityObject[] objects)
		{
            ActionData action;
		    using (_resolver.Get<IBizLogicSecurityContext>())
		    { 
	            action = GetRawAction(actionId);

		        // Any of these cases passes the check without reading object states: unknown
		        // action, a state filter of All, no listed states, or null objects.
		        if (action == null || action.StatesFilter == ActionFilterType.All || action.States == null || action.States.Length == 0 || objects == null)
		        {
		            // Large selections get their ids cached under a fresh Guid; for example 150
		            // objects give (true, guid), while 20 objects give (true, null).
		            if (objects is { Length: >= 100 })
		            {
		                var id = AddCheckedObjectIdsEntryCache(objects.Select(obj => obj.ObjectId).ToArray());
		                return new ActionCheckStatus(true, id);
		            }

		            return new ActionCheckStatus(true, null);
		        }

	            // Each type is checked separately, and the first type that fails ends the whole
	            // check.
	            var groupedByTypeObjects = objects.GroupBy(k => k.TypeName);
	            foreach (var typeChecker in groupedByTypeObjects)
	            {
	                var ids = typeChecker.Select(s => s.ObjectId).ToArray();
	                var typeName = typeChecker.Key;
	                var schemaType = _schemaService.GetType(typeName);
	                // A type unknown to the schema returns the parameterless status, the same
	                // result as a failed state check.
	                if (schemaType == null)
	                    return new ActionCheckStatus();

	                var stateAttrName = schemaType.StateAttributeName;
	                var stateClassName = schemaType.StateClassName;

	                // A type with no state attribute or state class carries no state restriction
	                // and is skipped.
	                if (string.IsNullOrEmpty(stateAttrName) || string.IsNullOrEmpty(stateClassName))
	                    continue;

	                var stateClassSchema = _schemaService.GetClass(stateClassName);
	                const string oType = "UsedInType";

	                const string iType = "ID";
	                // Picks the column that links state rows to objects: "UsedInType" for
	                // SPSCommonClassBase, "ID" for Root or Dynamic state classes, otherwise
	                // "UsedInType" plus the type name, for example "UsedInTypeIncident" for type
	                // "Incident".
	                var field = stateClassName.Equals("SPSCommonClassBase", StringComparison.InvariantCultureIgnoreCase) ? oType :
	                    stateClassSchema.ClassType is ClassType.Root or ClassType.Dynamic ? iType : oType + typeName;
	                var filteredIds = _repository.CheckObjects(stateClassName, field, ids, stateAttrName, action.States);

	                // Deny fails if any id comes back; Allow fails unless every id comes back, so
	                // Allow with 5 ids and 4 returned fails because 4 < 5.
	                if (filteredIds.Length != 0 && action.StatesFilter == ActionFilterType.Deny
	                        || filteredIds.Length < ids.Length && action.StatesFilter == ActionFilterType.Allow)
	                {
	                    return new ActionCheckStatus();
	                }
	            }

                // Uses the same 100-object threshold as the early-pass branch above.
                if (objects.Length >= 100)
                {
                    var guid = AddCheckedObjectIdsEntryCache(objects.Select(obj => obj.ObjectId).ToArray());
                    return new ActionCheckStatus(true, guid);
                }

                return new ActionCheckStatus(true, null);
	        }
		}

        private ActionData[] GetActionsByTypes(IReadOnlyCollection<string> types, bool checkAudience = true, bool localizeActions = true)
		{
            ActionData[] actions;
            using (_resolver.Get<IInvariantCultureContext>())
            {
                actions = GetAllActions().Array;
            }

            if (types != null && types.Count > 0)
			{
				// All passes every action; Allow needs at least one type in common, compared
				// case-insensitively; Deny needs none. An action with null Types fails both Allow
				// and Deny, because null compares unequal to both true and false.
				actions = actions.Where(a =>
                    a.TypeFilter == ActionFilterType.All || (
                        a.TypeFilter == ActionFilterType.Allow && a.Types?.Intersect(types, StringComparer.InvariantCultureIgnoreCase).Any() == true || 
                        a.TypeFilter == ActionFilterType.Deny && a.Types?.Intersect(types, StringComparer.InvariantCultureIgnoreCase).Any() == false)
                    ).ToArray();
			}

            if (checkAudience)
            {
                var workspaceOwnership = _workspaceService.GetWorkspaceOwnership();
                var isWorkspacePublic = _workspaceService.IsWorkspacePublic();

                // The user must always be in the action's audience; workspace ownership is checked
                // as well only when the workspace is not public and has an owner.
                actions = actions
                        .Where(a => (isWorkspacePublic || workspaceOwnership == null || _audienceManager.CheckAudience(workspaceOwnership, a.Audience))
                                    && _audienceManager.CheckAudience(_userProfile, a.Audience))
                        .ToArray();
            }

            if (localizeActions)
            {
                // Runs after the invariant-culture scope above has closed, so translations are
                // picked for the thread's own culture.
                LocalizeActions(actions);
            }

            return actions;
		}

        /// <summary>
        /// Changes the passed ActionData objects in place rather than returning copies.
        /// </summary>
        private void LocalizeActions(IReadOnlyCollection<ActionData> actions)
        {
            if (actions == null || actions.Count == 0)
                return;

            var actionLocalizationDictionary = GetActionsLocalization();

            if (actionLocalizationDictionary == null)
                return;

            foreach (var action in actions)
            {
                if (!actionLocalizationDictionary.TryGetValue(action.Id, out LocalizationDataAttribute[] localizationAttributes))
                    continue;

                if (localizationAttributes == null || localizationAttributes.Length == 0)
                    continue;

                action.Title = GetLocalizedAttribute(localizationAttributes, "Name") ?? action.Title;
                // Description is kept and translated only for actions with a non-empty
                // AIFunctionId; every other action gets an empty string.
                action.Description = action.AIFunctionId != Guid.Empty ? GetLocalizedAttribute(localizationAttributes, nameof(action.Description)) ?? action.Description : "";
                if (action.ServiceOperation?.ConfirmationMessage != null)
                {
                    action.ServiceOperation.ConfirmationMessage = GetLocalizedAttribute(localizationAttributes, nameof(action.ServiceOperation.ConfirmationMessage)) ?? action.ServiceOperation.ConfirmationMessage;                    
                }
            }
        }

        private static string GetLocalizedAttribute(IEnumerable<LocalizationDataAttribute> localization, string attributeName)
        {
            // Attribute names match case-insensitively; a missing entry or missing translations
            // makes the caller keep its current text.
            var localizationEntry = localization.FirstOrDefault(loc => string.Equals(loc.AttributeName, attributeName, StringComparison.InvariantCultureIgnoreCase));
            var translations = localizationEntry?.Translations?.ToList();
            if (translations == null)
            {
                return null;
            }

            var culture = Thread.CurrentThread.CurrentCulture;
            var translation = translations.Find(l => l.Lcid == culture.LCID);
            if (translation == null)
            {
                // Falls back from the specific culture to its parent, for example from de-AT to
                // de, when no exact LCID match exists.
                translation = translations.Find(l => l.Lcid == culture.Parent.LCID);
            }

            var value = translation?.Value;
            // An empty translation counts as missing, so the caller's ?? keeps the original value.
            return value == "" ? null : value;
        }

        private CacheItem GetActionsFromRepository()
		{
            // Drops the cached localization whenever actions are reloaded, so translations are
            // read again together with the fresh action set.
            _actionsLocalizationCache?.RemoveEntry(ActionLocalizationCacheKey);

		    var actions = _repository.GetActions().ToArray();

			// A duplicate action Id makes ToDictionary throw, so the load fails and no CacheItem
			// is built.
			return new CacheItem(actions.ToDictionary(k => k.Id, v => v), actions);
		}

        private CacheItem GetAllActions()
        {
            return _actionsCache == null ? GetActionsFromRepository() : _actionsCache.AddOrGetExisting(ActionCacheKey, GetActionsFromRepository);
        }

        private Dictionary<Guid, LocalizationDataAttribute[]> GetActionsLocalization()
        {
            // On the cached path a null result is replaced by an empty dictionary; the uncached
            // path can return null, which LocalizeActions treats as nothing to translate.
            return _actionsLocalizationCache != null ? _actionsLocalizationCache.AddOrGetExisting(ActionLocalizationCacheKey, () => _repository.GetSchemaLocalization()) 
                                                          ?? new Dictionary<Guid, LocalizationDataAttribute[]>() 
                                                     : _repository.GetSchemaLocalization();
        }

        /// <summary>
        /// Checked-object id entries are not cleared here; they leave only through
        /// GetCheckedObjectIds or the cache's own expiry.
        /// </summary>
        public void ClearCache()
		{
            _actionsCache?.RemoveEntry(ActionCacheKey);
            _actionsLocalizationCache?.RemoveEntry(ActionLocalizationCacheKey);
            _actionCustomReportsFolderCache?.RemoveEntry(ActionCustomReportsFolderCacheKey);
            _workspaceService.ClearCache();
        }

        private ILicenseCheck LicenseCheck { get; }

        public EntityActionInfo[] GetActionsWithCustomReportsFolder()
        {
            // Loads without audience checks or localization, so the cached list stays the same for
            // every user; the audience filter below runs on each call.
            Func<IEnumerable<ActionData>> loadActions = () =>
            {
                var result = GetActionsByTypes(new[] { $"{FilterByWebService}_{ServiceReportId}" }, false, false)
                    .Where(act => act.Name.StartsWith(ActionCustomReportsFolderPrefix));
                return LicenseCheck.FilterLicensedItems(result);
            };
            var actions = _actionCustomReportsFolderCache != null ? _actionCustomReportsFolderCache.AddOrGetExisting(ActionCustomReportsFolderCacheKey, loadActions) : loadActions();
            return actions.Where(a => _audienceManager.CheckAudience(_userProfile, a.Audience)).ToArray();
        }

        private Guid AddCheckedObjectIdsEntryCache(Guid[] objectIds)
        {
            // Without a cache the Guid is still returned but nothing is stored, so
            // GetCheckedObjectIds later returns null for it.
            var guid = Guid.NewGuid();
            _actionsCheckedobjectIdsCache?.AddEntry(guid, objectIds);
            return guid;
        }

        public Guid[] GetCheckedObjectIds(Guid cacheId)
        {
            // Reading an entry removes it, so a second call with the same id returns null.
            if (_actionsCheckedobjectIdsCache != null && _actionsCheckedobjectIdsCache.TryGetEntry(cacheId, out Guid[] ids))
            {
                RemoveCachedObjectIdsEntry(cacheId);
                return ids;
            }

            return null;
        }


        private void RemoveCachedObjectIdsEntry(Guid cacheId)
        {
            _actionsCheckedobjectIdsCache?.RemoveEntry(cacheId);
        }
	}
}
