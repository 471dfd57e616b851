/*
 * Decides whether a user may see an object by reading, caching, updating and evaluating audience
 * records. Each record lists users, roles, org units and locations, plus inherited audiences and
 * related objects. Lookups go through GetAudienceByObjectsId or GetAudienceById, which both feed
 * GetAudiences: hits come from two shared cache dictionaries, and misses are loaded from the
 * repository and written back into both. CheckAudienceRecursive is the single access test behind
 * the CheckAudience overloads, the available-object queries and EnsureCanChangeAudience.
 * UpdateAudience checks edit rights, normalizes and stores the audience, then evicts the objects
 * from both caches so later reads reload them. GetFullInfo expands inherited audiences to a fixed
 * depth and adds display text to every member.
 */
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Dictionaries;
using Valnonex.Common.Extensions;
using Valnonex.Common.Security;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Audience;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.User;
using Valnonex.Pandora.Persistence;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Query.Filter;

namespace Valnonex.Pandora.BizLogic.Audience
{
    /// <summary>
    /// Implements IAudienceManager on top of the audience repository, schema and data providers,
    /// and the current user's profile, which are all injected. The two caches come from the
    /// injected cache provider, so entries can outlive one instance if the provider shares them by
    /// name.
    /// </summary>
    public class AudienceManager : IAudienceManager
    {
        private readonly IAudienceRepository _repository;
        private readonly IAudienceDimensions _audienceDimensions;
        private readonly IEntityDataRepository _entityDataRepository;
        private readonly IWidgetInstanceRepository _widgetInstanceRepository;
        private readonly INavigationRepository _navigationRepository;
        private readonly IDbProvider _dbProvider;
        private readonly ISchemaService _schemaService;
        private readonly IPandoraUserProfile _userProfile;

        /// <summary>
        /// Keyed by object id, holding that object's audience. AddToAudienceCache and
        /// RemoveObjectsFromCache keep this cache in step with _audienceCacheById.
        /// </summary>
        private readonly CacheObservableDictionary<Guid, AudienceInfo> _audienceCache;
        /// <summary>
        /// Keyed by the audience record's own Id and storing the owning object id with it, so
        /// GetAudienceById can answer from the cache with an audience id.
        /// </summary>
        private readonly CacheObservableDictionary<Guid, AudienceCacheItem> _audienceCacheById;

        /// <summary>
        /// EnsureCanChangeAudience uses these application ids and their share-action objects.
        /// Editing the audience of another user's widget under one of these applications requires
        /// audience on the matching share-action object.
        /// </summary>
        private static readonly Guid ServiceDeskAppId = new Guid("560aac3d-1e3c-e511-14a9-00248cfe5192");
        /// <summary>
        /// Used only by LoadAudienceInfo: a role with this id marks the expanded result as
        /// unrestricted.
        /// </summary>
        private static readonly Guid EveryOneId = new Guid("6167bcdb-9a7d-4736-b215-4218fb64360d");
        private static readonly Guid ServiceCatalogAppId = new Guid("a74a51af-c95e-e611-d59b-bc5ff41a70c0");
        private static readonly Guid ServiceDeskShareActionObjectId = new Guid("cab47ac4-33f1-c984-428b-08dca7f6388d");
        private static readonly Guid ServiceCatalogShareActionObjectId = new Guid("a4c5f2e1-ddd3-c544-792a-08dcd1840921");

        public AudienceManager(IAudienceRepository repository, IAudienceDimensions audienceDimensions, IEntityDataRepository entityDataRepository,
            IWidgetInstanceRepository widgetInstanceRepository, INavigationRepository navigationRepository, IDbProvider dbProvider,
            ISchemaService schemaService, IPandoraUserProfile userProfile, ICacheProvider cacheProvider)
        {
            _repository = repository;
            _audienceDimensions = audienceDimensions;
            _entityDataRepository = entityDataRepository;
            _widgetInstanceRepository = widgetInstanceRepository;
            _navigationRepository = navigationRepository;
            _dbProvider = dbProvider;
            _schemaService = schemaService;
            _userProfile = userProfile;
            // Each cache is named after its field, so two managers built from the same provider
            // may receive the same named dictionaries.
            _audienceCache = cacheProvider.CreateDictionary<Guid, AudienceInfo>(nameof(_audienceCache));
            _audienceCacheById = cacheProvider.CreateDictionary<Guid, AudienceCacheItem>(nameof(_audienceCacheById));
            // The types whose objects carry an audience are the types made with the audience class.
            SupportedAudienceTypes = schemaService.ClassUsedInTypes("PDRAudienceClass").Select(schemaService.GetTypeById).Where(t => t != null).ToArray<object>();
        }

        /// <summary>
        /// Typed as object[], but GetAvailableObjectIds casts every element to ObjectTypeInfo. Null
        /// lookups were already dropped in the constructor.
        /// </summary>
        public object[] SupportedAudienceTypes { get; }
        /// <summary>
        /// Merges the audiences of several objects into one view, for example for a
        /// multi-selection. Unrestricted starts true and is ANDed, so it stays true only if every
        /// found audience is unrestricted, and also when no audience is found at all. The flags
        /// ConsiderRelated, Configured and StrictAdminControl are ORed. Example: A unrestricted, B
        /// limited to role R gives Unrestricted false, Roles [R] and Ambiguous true.
        /// </summary>
        public AudienceInfo GetAggregatedAudience(Guid[] objectIds, bool noCache = false)
        {
            if (noCache)
            {
                // When noCache is set, the objects are evicted first, so GetAudience below must
                // reload them from the repository.
                RemoveObjectsFromCache(objectIds);
            }
            var aggregatedAudience = new AudienceInfo {Unrestricted = true};

            // Objects without an audience record are missing from the dictionary, so they do not
            // take part in the merge at all.
            var audiences = GetAudience(objectIds).Values.ToList();
            foreach (var audience in audiences)
            {
                // Concatenation keeps duplicates, so a role shared by two objects appears twice in
                // the result.
                aggregatedAudience.Roles = aggregatedAudience.Roles.Concat(audience.Roles).ToArray();
                aggregatedAudience.Users = aggregatedAudience.Users.Concat(audience.Users).ToArray();
                aggregatedAudience.OrgUnits = aggregatedAudience.OrgUnits.Concat(audience.OrgUnits).ToArray();
                aggregatedAudience.Locations = aggregatedAudience.Locations.Concat(audience.Locations).ToArray();
                aggregatedAudience.InheritedFrom = aggregatedAudience.InheritedFrom.Concat(audience.InheritedFrom).ToArray();
                aggregatedAudience.RelatedObjects = aggregatedAudience.RelatedObjects.Concat(audience.RelatedObjects).ToArray();

                aggregatedAudience.Unrestricted &= audience.Unrestricted;
                
                aggregatedAudience.ConsiderRelated |= audience.ConsiderRelated;
                
                aggregatedAudience.Configured |= audience.Configured;

                aggregatedAudience.StrictAdminControl |= audience.StrictAdminControl;
            }
            // Ambiguous tells the caller that the merged lists do not describe every object's
            // individual audience.
            aggregatedAudience.Ambiguous = AudienceIsAmbiguous(audiences);

            return aggregatedAudience;
        }

        public IDictionary<Guid, AudienceInfo> GetAudience(Guid[] objectIds) => GetAudienceByObjectsId(objectIds);

        /// <summary>
        /// Throws UnauthorizedAccessException when the current user edits audiences of other users'
        /// widgets that sit under the service desk or service catalog application and lacks
        /// audience on that application's share action. Ids that are not widget instances impose no
        /// check.
        /// </summary>
        private void EnsureCanChangeAudience(Guid[] objectIds)
        {
            // Development mode skips every check below.
            if (_userProfile.IsDevelopmentMode)
            {
                return;
            }
            
            var userId = _userProfile.UserId;

            var navItemsToCheckActionAudience = objectIds
                .Select(id =>
                {
                    try
                    {
                        // Ids with no widget instance record, or that throw
                        // RecordNotFoundException, return null and are filtered out, so they need
                        // no further permission.
                        var widgetInstanceRecord = _widgetInstanceRepository.Get(id);
                        if (widgetInstanceRecord == null)
                        {
                            return null;
                        }

                        var editorIds = _widgetInstanceRepository.GetEditors(id);
                        // A widget with editors whose combined audience admits the user under a
                        // strict admin check counts as editable. A strict check means an admin
                        // role alone does not pass.
                        if ((editorIds.Length != 0) &&
                            CheckAudience(_userProfile, GetAudienceInfo(editorIds), true))
                        {
                            return null;
                        }

                        return widgetInstanceRecord.WidgetInstance;
                    }
                    catch (RecordNotFoundException)
                    {
                        return null;
                    }
                })
                .Where(w => w != null && w.Owner != userId)
                .Select(w => w.NavigationItem)
                .Distinct()
                .ToArray();

            if (navItemsToCheckActionAudience.Length == 0)
            {
                return;
            }

            var navItems = _navigationRepository.GetNavigationItems();
            // The application is taken from the navigation item itself or, failing that, from its
            // direct parent only. A grandparent's application is not looked at.
            var applications = navItems
                .Where(n => navItemsToCheckActionAudience.Contains(n.Id))
                .Select(n =>
                {
                    if (n.Application.HasValue)
                    {
                        return n.Application;
                    }
                    if (n.Parent == Guid.Empty)
                    {
                        return null;
                    }
                    return Array.Find(navItems, p => p.Id == n.Parent)?.Application;
                })
                .Where(a => a.HasValue)
                .Distinct()
                .ToArray();

            // && binds tighter than ||, so this reads as (service desk and no desk share audience)
            // or (catalog and no catalog share audience). Each test uses CheckAudience(Guid),
            // which also applies the admin bypass.
            if (applications.Contains(ServiceDeskAppId) && !CheckAudience(ServiceDeskShareActionObjectId) ||
                applications.Contains(ServiceCatalogAppId) && !CheckAudience(ServiceCatalogShareActionObjectId)
            )
            {
                throw new UnauthorizedAccessException("You are not authorized to perform this operation");
            }
        }

        /// <summary> Updates audience info for objects. Creates new records or update existing records in database </summary> 
        public void UpdateAudience(UpdateAudienceInfo updateAudienceInfo)
        {
            // A null request, a null audience or an empty id list is a silent no-op. A null
            // ObjectIds array would throw here instead.
            if (updateAudienceInfo?.Audience == null || updateAudienceInfo.ObjectIds.Length == 0)
            {
                return;
            }

            // The permission check runs before anything is modified or written.
            EnsureCanChangeAudience(updateAudienceInfo.ObjectIds);
            
            // Configured is recomputed from the content rather than trusted from the caller. An
            // audience with no members and no flags is stored as not configured.
            updateAudienceInfo.Audience.Configured =
                updateAudienceInfo.Audience.Unrestricted ||
                updateAudienceInfo.Audience.Roles.Any() ||
                updateAudienceInfo.Audience.Users.Any() ||
                updateAudienceInfo.Audience.OrgUnits.Any() ||
                updateAudienceInfo.Audience.Locations.Any() ||
                updateAudienceInfo.Audience.InheritedFrom.Any() ||
                updateAudienceInfo.Audience.ConsiderRelated;

            // An unrestricted audience has every member list emptied and ConsiderRelated cleared,
            // so lists left over from before cannot be stored. RelatedObjects is not reset here.
            if (updateAudienceInfo.Audience.Unrestricted)
            {
                updateAudienceInfo.Audience.Roles = new Guid[0];
                updateAudienceInfo.Audience.Users = new Guid[0];
                updateAudienceInfo.Audience.OrgUnits = new Guid[0];
                updateAudienceInfo.Audience.Locations = new Guid[0];
                updateAudienceInfo.Audience.InheritedFrom = new Guid[0];
                updateAudienceInfo.Audience.ConsiderRelated = false;
            }

            _repository.UpdateAudience(updateAudienceInfo);
            // The cache is evicted only after the write, so the next read loads the stored version
            // instead of the stale cached one.
            RemoveObjectsFromCache(updateAudienceInfo.ObjectIds);
        }

        /// <summary>
        /// Exposes the recursive check with a fresh visited set. strictAdminCheck turns off the
        /// admin bypass.
        /// </summary>
        public bool CheckAudience(IUserOwnership userOwnership, AudienceInfo audience, bool strictAdminCheck = false) =>
            CheckAudienceRecursive(userOwnership, audience, strictAdminCheck);

        /// <summary>
        /// Checks the current user against one object's audience. If the object has no audience
        /// record, null is passed on, and only a non-strict admin then passes.
        /// </summary>
        public bool CheckAudience(Guid objectId)
        {
            if (objectId == Guid.Empty)
            {
                throw new ArgumentException(nameof(objectId));
            }

            return CheckAudience(_userProfile, GetAudience(new[] {objectId}).TryGetValue(objectId, out var audience) ? audience : null);
        }

        /// <summary>
        /// Builds an AudienceInfo from a mixed list of member ids. The CASE in the select takes the
        /// id from whichever of the four member classes matches. The filter drops ids that belong
        /// to none of them.
        /// </summary>
        public AudienceInfo GetAudienceInfo(Guid[] audienceMemberIds)
        {
            // The id list goes through AsqlHelper.BuildInCondition, so no id is written into the
            // query text directly.
            var audienceMembersTable = _dbProvider.GetUnsecureData("SPSCommonClassBase",
                "(Case When T(SPSUserClassBase).ID is not null then T(SPSUserClassBase).ID when T(SPSSecurityClassRole).ID IS NOT NULL then T(SPSSecurityClassRole).ID when T(SPSLocationClassBase).ID IS NOT NULL then T(SPSLocationClassBase).ID when T(SPSOrgUnitClassBase).ID IS NOT NULL then T(SPSOrgUnitClassBase).ID ELSE ID END) AS ID, T(SPSCommonClassBase).Join(BasicSchemaObjectType, L.TypeID = R.ID)[Name] AS TypeName",
                "(T(SPSUserClassBase).ID Is Not Null Or T(SPSSecurityClassRole).ID Is Not Null Or T(SPSLocationClassBase).ID Is Not Null Or T(SPSOrgUnitClassBase).ID Is Not Null) And " +
                AsqlHelper.BuildInCondition("ID", audienceMemberIds));

            var audienceInfo = new AudienceInfo();
            foreach (DataRow objectRow in audienceMembersTable.Rows)
            {
                var memberId = ConvertHelper.ParseGuid(objectRow["ID"]);
                var type = ConvertHelper.ParseString(objectRow["TypeName"]);

                // The schema type name picks the list the id goes into. Rows of any other type
                // fall through and are ignored. The flags keep their defaults, so the result is
                // neither unrestricted nor inheriting.
                switch (type)
                {
                    case "SPSUserType":
                        audienceInfo.Users = audienceInfo.Users.Concat(new[] {memberId}).ToArray();
                        break;
                    case "SPSSecurityTypeRole":
                        audienceInfo.Roles = audienceInfo.Roles.Concat(new[] {memberId}).ToArray();
                        break;
                    case "SPSLocationType":
                        audienceInfo.Locations = audienceInfo.Locations.Concat(new[] {memberId}).ToArray();
                        break;
                    case "SPSOrgUnitType":
                        audienceInfo.OrgUnits = audienceInfo.OrgUnits.Concat(new[] {memberId}).ToArray();
                        break;
                }
            }
            return audienceInfo;
        }

        /// <summary>
        /// Expands one audience into a flat list for display. Each entry records its parent
        /// audience, and the overall unrestricted and strict-admin flags come from every nesting
        /// level. The id is resolved through GetAudienceById.
        /// </summary>
        public AudienceInfoResult GetFullInfo(Guid objectId)
        {
            var result = new AudienceInfoResult();
            var audienceInfoFulls = new List<AudienceInfoFull>();
            // Level 0 means the top-level members get Guid.Empty as parent, and the top audience
            // itself is not added as an entry.
            var (unrestricted, strictAdminControl) = LoadAudienceInfo(new[] {objectId}, audienceInfoFulls, Guid.Empty, 0);

            result.Unrestricted = unrestricted;
            result.StrictAdminControl = strictAdminControl;

            // Only entries for inherited audiences, added at level 1 and deeper, lack an
            // EntityType. Member entries always get one in LoadAudienceInfo. The repository
            // supplies the type of each.
            var notExistObject = audienceInfoFulls
                .Where(w => w.EntityType == null);

            var objectExistence = _repository.GetByObjects(notExistObject.Select(s => s.Id));
            foreach (var objectType in objectExistence)
            {
                var audienceInfoFull = audienceInfoFulls.First(f => f.Id == objectType.Item1);
                audienceInfoFull.EntityType = objectType.Item2;
                var entity = audienceInfoFull;
                // Maps the entity type to the class that fragment loading needs. An unlisted type
                // keeps its current class name, which for these entries is null.
                entity.EntityClassName = entity.EntityType switch
                {
                    "PDRContentWidgetTypeDialog" or "PDRContentWidgetTypeObjectDetails" => "PDRContentWidgetClassBase",
                    "PDRDataQueryFilterType" => "PDRDataQueryFilterClassBase",
                    "PDRActionType" => "PDRActionClassBase",
                    "PDRNavigationItemType" => "PDRNavigationItemClassBase",
                    "PLSLWebServiceOperationType" => "PLSLWebServiceOperation",
                    "PLSLServiceTypeWebAPI" => "PLSLServiceClassBase",
                    "PDRContentWidgetTemplateViewType" => "PDRContentWidgetTemplateView",
                    "SVMEmailSignatureType" => "SVMEmailSignatureClassBase",
                    _ => entity.EntityClassName
                };
            }

            // Fragments are loaded in one request per entity class rather than one per id. Each
            // fragment then fills in display text, the type's display name and its object id on
            // the matching entry.
            audienceInfoFulls
                .GroupBy(g => g.EntityClassName)
                .Select(s =>
                    _entityDataRepository.GetEntityFragments(new EntityFragmentRequest
                    {
                        EntityClass = s.Key,
                        UseObjectId = UseObjectId(s.Key),
                        Ids = s.Select(v => v.Id).ToArray(),
                    }))
                .ToList()
                .ForEach(a =>
                {
                    a.Fragments.ToList()
                        .ForEach(fragment =>
                        {
                            var info = audienceInfoFulls.First(f => f.Id == fragment.Id);
                            info.DisplayString = fragment.DisplayString;
                            info.DisplayName = _schemaService.GetType(info.EntityType).DisplayName;
                            info.ObjectId = fragment.ObjectId;
                        });
                });
            result.Data = audienceInfoFulls.ToArray();
            return result;
        }

        /// <summary>
        /// Unlike CheckAudience, a failed check throws a PandoraException with the NoPermissions
        /// key and the flag set to true.
        /// </summary>
        public void EnsureHasAudience(Guid objectId)
        {
            if (!CheckAudience(objectId))
            {
                throw new PandoraException(true, "NoPermissions", "You do not have sufficient permissions");
            }
        }

        /// <summary>
        /// Returns all object ids that correspond to particular role and entity type and is avaialble based on audience 
        /// </summary>
        public Guid[] GetObjectsAvailableForRole(Guid roleId, string entityName)
        {
            // Guid.Empty is rejected because a role-only user with an empty role would match
            // nothing meaningful.
            if (roleId == Guid.Empty)
            {
                throw new ArgumentException(nameof(roleId));
            }

            // A synthetic user that has only this role. It counts as admin only when the role is
            // the Administrators role, so the admin bypass applies exactly then.
            var role = new UserData {Roles = new[] {roleId.ToString()}, IsAdmin = roleId.Equals(PandoraConsts.Administrators)};
            return GetAvailableObjectIds(role, entityName);
        }

        /// <summary>
        /// Returns all object ids that correspond to particular user and entity type and is avaialble based on audience 
        /// </summary>
        public Guid[] GetObjectsAvailableForPerson(Guid userId, string entityName) => GetAvailableObjectIds(GetUser(userId), entityName);
        
        /// <summary>
        /// Loads every object of a type that supports audience and keeps those the given user
        /// passes. Objects with no audience record are absent from GetAudience's result, so they
        /// are never returned, even for an admin.
        /// </summary>
        private Guid[] GetAvailableObjectIds(IUserOwnership user, string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName))
            {
                throw new ArgumentException(nameof(entityName));
            }
            // The type name must match one of SupportedAudienceTypes, ignoring case, before any
            // schema lookup.
            if (SupportedAudienceTypes.Cast<ObjectTypeInfo>()
                .All(t => !t.InternalName.Equals(entityName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new NotSupportedException($"{entityName} does not support audience");
            }

            var objectType = _schemaService.GetTypeByName(entityName);
            var displayExpr = _schemaService.GetClassDisplayExpression(objectType.MainClassName);
            
            // The query selects the object id and the class display expression as SortName, sorted
            // ascending, so the result follows display order before filtering.
            var req = new FragmentRequestBase(objectType.MainClassName, ColumnSelectOption.KeyValue,
                $"[Expression-ObjectId] as ID, {displayExpr} as SortName", 0, 0, new[] {"SortName", "ASC"})
            {
                IsSecured = default(talnerex.SPS.DataLayer.Security.IsSecured),
                RestrictToTypeIds = new[] {objectType.Id }
            };
            req.Load();

            // Rows are read from the first table of the loaded data set, taking the ID column.
            var audienceObjects = req.DataSet.Tables[0].Rows.Cast<DataRow>()
                .Select(row => row.GetField<Guid>("ID")).ToArray();

            return GetAudience(audienceObjects)
                .Where(a => CheckAudience(user, a.Value))
                .Select(a => a.Key)
                .ToArray();
        }

        /// <summary>
        /// Builds a UserData for any user, not only the current one, so audiences can be evaluated
        /// on that user's behalf. An unknown id yields no row and an ArgumentException.
        /// </summary>
        private UserData GetUser(Guid userId) => _dbProvider
                .GetUnsecureData<UserData>("SPSUserClassBase",
                    @"	ID as UserID,
	T(SPSCommonClassBase).OU.ID as OrgUnitID,
	T(SPSCommonClassBase).Location.ID as LocationID,
	Substring(Combine(SPSUserClassBase as r, ',' + Cast(r.MemberOf.ID, string), r.ID = base.ID), 2, 100000) as Roles",
                    $"ID = '{userId}'",
                    row =>
                    {
                        // RemoveEmptyEntries makes a user without roles get an empty array, not
                        // one empty string.
                        var roles = ConvertHelper.ParseString(row["Roles"], "").Split(new[] {","},  StringSplitOptions.RemoveEmptyEntries);
                        return new UserData
                        {
                            Roles = roles,
                            UserId = ConvertHelper.ParseGuid(row["UserID"]),
                            OrgUnit = ConvertHelper.ParseGuid(row["OrgUnitID"]),
                            Location = ConvertHelper.ParseGuid(row["LocationID"]),
                            IsAdmin = Array.Exists(roles, r => PandoraConsts.Administrators.ToString().Equals(r, StringComparison.OrdinalIgnoreCase))
                        };
                    })
                .FirstOrDefault() ?? throw new ArgumentException(nameof(userId));

        private static bool UseObjectId(string className) =>
            className switch
            {
                "SPSSecurityClassRole" or "SPSUserClassBase" or "SPSLocationClassBase"
                    or "SPSOrgUnitClassBase" =>
                    false,
                _ => true
            };

        /// <summary> Retrieve info about audience (recursive, includes nested levels) </summary>
        /// <param name="level">Current level of nesting. First level is 0.</param>
        private (bool unrestricted, bool strictAdminControl) LoadAudienceInfo(IReadOnlyCollection<Guid> audienceIds,
            List<AudienceInfoFull> audienceInfoFull, Guid parent, int level)
        {
            var unrestricted = false;
            var strictAdminControl = false;

            var audiences = GetAudienceById(audienceIds);

            foreach (var audience in audiences)
            {
                var audienceId = audience.Key;
                var audienceMember = audience.Value;

                unrestricted |= audienceMember.Unrestricted;
                strictAdminControl |= audienceMember.StrictAdminControl;
                // An id already in the list is never added again, which also stops an audience
                // reached twice through inheritance from being listed twice. Level-1 audiences get
                // an empty parent; deeper ones point at the audience that inherited them.
                if (level > 0 && audienceInfoFull.All(a => a.Id != audienceId))
                {
                    audienceInfoFull.Add(new AudienceInfoFull {Id = audienceId, Parent = level > 1 ? parent : Guid.Empty, Unrestricted = audienceMember.Unrestricted, StrictAdminControl = audienceMember.StrictAdminControl});
                }

                audienceInfoFull
                    .AddRange(audienceMember.Users.Where(w => audienceInfoFull.All(a => a.Id != w)).Select(id =>
                        new AudienceInfoFull
                        {
                            Id = id, EntityClassName = "SPSUserClassBase", EntityType = "SPSUserType",
                            Parent = level > 0 ? audienceId : Guid.Empty
                        }));
                // The Everyone check sits inside the Select lambda and runs because AddRange
                // enumerates it. It therefore fires only for roles not already in the list.
                audienceInfoFull
                    .AddRange(audienceMember.Roles.Where(w => audienceInfoFull.All(a => a.Id != w)).Select(id =>
                    {
                        unrestricted |= id == EveryOneId;
                        return new AudienceInfoFull
                        {
                            Id = id, EntityClassName = "SPSSecurityClassRole", EntityType = "SPSSecurityTypeRole",
                            Parent = level > 0 ? audienceId : Guid.Empty
                        };
                    }));
                audienceInfoFull
                    .AddRange(audienceMember.Locations.Where(w => audienceInfoFull.All(a => a.Id != w)).Select(id =>
                        new AudienceInfoFull
                        {
                            Id = id, EntityClassName = "SPSLocationClassBase", EntityType = "SPSLocationType",
                            Parent = level > 0 ? audienceId : Guid.Empty
                        }));
                audienceInfoFull
                    .AddRange(audienceMember.OrgUnits.Where(w => audienceInfoFull.All(a => a.Id != w)).Select(id =>
                        new AudienceInfoFull
                        {
                            Id = id, EntityClassName = "SPSOrgUnitClassBase", EntityType = "SPSOrgUnitType",
                            Parent = level > 0 ? audienceId : Guid.Empty
                        }));

                // Recursion stops once level reaches 15, which bounds cycles in inheritance;
                // levels 0 to 15 are visited at most.
                if (audienceMember.InheritedFrom.Length != 0 && level < 15)
                {
                    var (u, s) = LoadAudienceInfo(audienceMember.InheritedFrom, audienceInfoFull, audienceId, level + 1);

                    unrestricted |= u;
                    strictAdminControl |= s;
                }
            }

            return (unrestricted, strictAdminControl);
        }

        /// <summary> Check audience recursively for inherited audiences </summary>
        private bool CheckAudienceRecursive(IUserOwnership userOwnership, AudienceInfo audience,
            bool strictAdminCheck, HashSet<Guid> checkRelated = null)
        {
            // The admin bypass is lost when the caller asks for a strict check or the audience has
            // StrictAdminControl. A null audience counts as not strict, so a non-strict admin
            // passes even without an audience.
            var isUserAdmin = userOwnership.IsAdmin && !strictAdminCheck && !(audience?.StrictAdminControl ?? false);
            if (audience == null || isUserAdmin)
            {
                return isUserAdmin;
            }

            checkRelated ??= new HashSet<Guid>();
            if (audience.Unrestricted)
            {
                return true;
            }

            var users = audience.Users ?? //backward compatibilty check for reports
                        Array.Empty<Guid>();

            // Each role string is parsed with new Guid, which throws FormatException for a role
            // that is not a GUID.
            var usersRoles = userOwnership.Roles?.Select(r => new Guid(r)).ToArray() ?? Array.Empty<Guid>();

            if (users.Contains(userOwnership.UserId))
            {
                return true;
            }

            var groups = audience.Roles ?? //backward compatibilty check for reports
                         Array.Empty<Guid>();

            // PandoraConsts.Everyone in the role list admits every user, whatever their roles.
            if (groups.Contains(PandoraConsts.Everyone) || groups.Intersect(usersRoles).Any())
            {
                return true;
            }

            var locations = audience.Locations ?? //backward compatibilty check for reports
                            Array.Empty<Guid>();

            // A user also matches when an audience location is one of the locations
            // _audienceDimensions.GetParentLocations returns for the user's location.
            if (locations.Contains(userOwnership.Location) ||
                _audienceDimensions.GetParentLocations(new[] {userOwnership.Location}).Intersect(locations).Any())
            {
                return true;
            }

            var orgUnits = audience.OrgUnits ?? //backward compatibilty check for reports
                           Array.Empty<Guid>();

            // Org units use the same rule as locations, with GetParentOrgUnits.
            if (orgUnits.Contains(userOwnership.OrgUnit) ||
                _audienceDimensions.GetParentOrgUnits(new[] {userOwnership.OrgUnit}).Intersect(orgUnits).Any())
            {
                return true;
            }

            var inheritedFrom = audience.InheritedFrom;
            // When the audience inherits, its result alone decides, and ConsiderRelated is not
            // looked at. The inherited ids are audience ids, so they are looked up with
            // GetAudienceById.
            if (inheritedFrom?.Length > 0)
            {
                var audiencesForInheritance = GetAudienceById(audience.InheritedFrom);
                return audiencesForInheritance != null && CheckRelatedAudiences(userOwnership,
                    audiencesForInheritance.Values.ToArray(), strictAdminCheck,
                    checkRelated);
            }

            // Related objects count only when ConsiderRelated is set and the array is non-empty.
            // They are object ids, so they use GetAudienceByObjectsId.
            if (!audience.ConsiderRelated || (audience.RelatedObjects?.Length ?? 0) == 0)
            {
                return false;
            }

            var relatedAudiences = GetAudienceByObjectsId(audience.RelatedObjects);

            return relatedAudiences != null && CheckRelatedAudiences(userOwnership,
                relatedAudiences.Values.ToArray(), strictAdminCheck,
                checkRelated);
        }

        /// <summary> This method works in combination with HashSet to avoid infinite recursion </summary>
        private bool CheckRelatedAudiences(IUserOwnership userOwnership, IEnumerable<AudienceInfo> relatedAudiences,
            bool strictAdminCheck, HashSet<Guid> checkRelated)
        {
            foreach (var audienceInfo in relatedAudiences.Where(ra => !checkRelated.Contains(ra.Id)))
            {
                checkRelated.Add(audienceInfo.Id);
                if (CheckAudienceRecursive(userOwnership, audienceInfo, strictAdminCheck, checkRelated))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary> Check whether audience audienceInfos list has different audiences </summary>
        private static bool AudienceIsAmbiguous(IReadOnlyList<AudienceInfo> audiences)
        {
            if (audiences.Count <= 1)
            {
                return false;
            }
            var reference = audiences[0];
            foreach (var audience in audiences.Skip(1))
            {
                if (reference.Unrestricted != audience.Unrestricted)
                {
                    return true;
                }

                if (reference.Users.Length != audience.Users.Length ||
                    reference.Users.Intersect(audience.Users).ToArray().Length != reference.Users.Length)
                {
                    return true;
                }

                if (reference.Roles.Length != audience.Roles.Length ||
                    reference.Roles.Intersect(audience.Roles).ToArray().Length != reference.Roles.Length)
                {
                    return true;
                }

                if (reference.Locations.Length != audience.Locations.Length ||
                    reference.Locations.Intersect(audience.Locations).ToArray().Length != reference.Locations.Length)
                {
                    return true;
                }

                if (reference.OrgUnits.Length != audience.OrgUnits.Length ||
                    reference.OrgUnits.Intersect(audience.OrgUnits).ToArray().Length != reference.OrgUnits.Length)
                {
                    return true;
                }

                if (reference.InheritedFrom.Length != audience.InheritedFrom.Length ||
                    reference.InheritedFrom.Intersect(audience.InheritedFrom).ToArray().Length != reference.InheritedFrom.Length
                )
                {
                    return true;
                }

                if (reference.ConsiderRelated != audience.ConsiderRelated)
                {
                    return true;
                }

                // RelatedObjects are compared only when both sides consider related objects;
                // otherwise their contents do not count.
                if (reference.ConsiderRelated && audience.ConsiderRelated && 
                    (
                        reference.RelatedObjects.Length != audience.RelatedObjects.Length ||
                        reference.RelatedObjects.Intersect(audience.RelatedObjects).Count() != reference.RelatedObjects.Length
                    )
                )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up audiences by audience record Id. Cache hits come back under the owning object
        /// id stored with them. Misses are found by comparing the cached AudienceInfo.Id values and
        /// are fetched with an ID IN condition.
        /// </summary>
        private IDictionary<Guid, AudienceInfo> GetAudienceById(IReadOnlyCollection<Guid> audiencesId) => GetAudiences(() =>
                audiencesId.Select(id => _audienceCacheById.TryGetValue(id, out var audience) ? audience : null)
                    .Where(a => a != null)
                    .ToDictionary(x => x.ObjectId, x => x.AudienceInfo),
            cachedAudiences =>
            {
                var cachedAudienceId = cachedAudiences
                    .Select(cachedAudience => cachedAudience.Value?.Id).ToArray();

                var notCachedAudiencesId = audiencesId
                    .Where(audienceId => !cachedAudienceId.Contains(audienceId))
                    .ToArray();

                return notCachedAudiencesId.Any()
                    ? _repository.GetAudience(AsqlHelper.BuildInCondition("ID", notCachedAudiencesId)) as
                        Dictionary<Guid, AudienceInfo>
                    : new Dictionary<Guid, AudienceInfo>();
            });

        /// <summary>
        /// Looks up audiences by object id in _audienceCache and fetches only the ids that missed
        /// from the repository, in one call.
        /// </summary>
        private IDictionary<Guid, AudienceInfo> GetAudienceByObjectsId(IReadOnlyCollection<Guid> objectIds) => GetAudiences(() =>
                objectIds.Select(id => new KeyValuePair<Guid, AudienceInfo>(
                        id, _audienceCache.TryGetValue(id, out var audience) ? audience : null))
                    .Where(a => a.Value != null)
                    .ToDictionary(x => x.Key, x => x.Value),
            cachedAudiences =>
            {
                var cachedAudienceObjectId = cachedAudiences
                    .Where(audience => objectIds.Contains(audience.Key))
                    .Select(audience => audience.Key).ToArray();

                var notCachedObjectsId = objectIds
                    .Where(objectId => !cachedAudienceObjectId.Contains(objectId))
                    .ToArray();

                return notCachedObjectsId.Any()
                    ? _repository.GetAudience(notCachedObjectsId)
                    : new Dictionary<Guid, AudienceInfo>();
            });

        /// <summary>
        /// getNotCachedAudience receives the cache hits so it fetches only what is missing. Only
        /// fetched entries are written to the cache. On a duplicate key the cached value wins,
        /// because it comes first in the concatenation and First is kept.
        /// </summary>
        private IDictionary<Guid, AudienceInfo> GetAudiences(Func<IDictionary<Guid, AudienceInfo>> getCachedAudience,
            Func<IDictionary<Guid, AudienceInfo>, IDictionary<Guid, AudienceInfo>> getNotCachedAudience)
        {
            var cachedAudiences = getCachedAudience();
            var notCachedAudiences = getNotCachedAudience(cachedAudiences);

            AddToAudienceCache(notCachedAudiences);

            return cachedAudiences.Concat(notCachedAudiences).GroupBy(d => d.Key).ToDictionary(d => d.Key, d => d.First().Value);
        }

        /// <summary>
        /// Writes each audience into both caches and overwrites existing entries, so fresh
        /// repository data replaces older cached values.
        /// </summary>
        private void AddToAudienceCache(IDictionary<Guid, AudienceInfo> audiences)
        {
            foreach (var audience in audiences)
            {
                _audienceCache.AddOrUpdate(audience.Key, audience.Value,
                    (id, oldValue) => audience.Value);
                var item = new AudienceCacheItem {AudienceInfo = audience.Value, ObjectId = audience.Key};
                _audienceCacheById.AddOrUpdate(audience.Value.Id, item,
                    (id, oldValue) => item);
            }
        }

        /// <summary>
        /// A null array is treated as empty. The by-Id entry is removed only when the object's
        /// entry existed, since its audience Id comes from that removed value.
        /// </summary>
        public void RemoveObjectsFromCache(Guid[] objectIds)
        {
            foreach (var objectId in objectIds ?? Array.Empty<Guid>())
            {
                if (!_audienceCache.TryRemove(objectId, out var audience))
                {
                    continue;
                }
                _audienceCacheById.TryRemove(audience.Id, out _);
            }
        }

        /// <summary>
        /// The condition "1 = 1" matches every record, so all audiences are loaded. TryAdd leaves
        /// existing entries untouched, so newer cached values are not overwritten.
        /// </summary>
        private void PreloadAudienceCache()
        {
            var allAudiences = _repository.GetAudience("1 = 1");

            foreach (var audience in allAudiences)
            {
                _audienceCache.TryAdd(audience.Key, audience.Value);
                _audienceCacheById.TryAdd(audience.Value.Id,
                    new AudienceCacheItem { AudienceInfo = audience.Value, ObjectId = audience.Key });
            }
        }
    }
}
