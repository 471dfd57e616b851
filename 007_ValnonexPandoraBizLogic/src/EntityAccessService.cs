/*
 * Decides whether the current user may see one object, and throws UnauthorizedAccessException when
 * not. Admins and holders of the biz-layer role pass at once. Everyone else first needs read
 * permission on the type or a content widget for it. The object is then probed through one
 * fragment request per class, each filtered by the data queries defined for that class. Access is
 * granted once an audience-matched query returns the object, or once a class has no queries at
 * all. If nothing grants access, a final unfiltered existence probe throws only when the object
 * exists.
 */
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.StorageService.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic
{
    public class EntityAccessService : IEntityAccessService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEntityDataRepository repository;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Valnonex.Persistence.Contracts.ISchemaService schemaService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDataQueryService dataQueryService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISecurityManager securityManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IPandoraUserProfile userProfile;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IAudienceManager audienceManager;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IContentWidgetCommonService contentWidgetCommonService;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Common.ILog logger;

        public EntityAccessService(
            IEntityDataRepository repository,
            Valnonex.Persistence.Contracts.ISchemaService schemaService,
            IDataQueryService dataQueryService,
            ISecurityManager securityManager,
            IPandoraUserProfile userProfile,
            IAudienceManager audienceManager,
            IContentWidgetCommonService contentWidgetCommonService,
            Common.ILog logger)
        {
            this.repository = repository;
            this.schemaService = schemaService;
            this.dataQueryService = dataQueryService;
            this.securityManager = securityManager;
            this.userProfile = userProfile;
            this.audienceManager = audienceManager;
            this.contentWidgetCommonService = contentWidgetCommonService;
            this.logger = logger;
        }

        public void CheckEntityAccess(Guid typeId, Guid objectId)
        {
            if (IsAllowedByRole())
                return;

            var objectType = SPSDataEngineSchemaReader.ObjectTypes[typeId];
            CheckCiPermissions(objectType.Name);
            var possibleMainClass = GetPossibleMainClass(objectType.Name);
            var existPossibleMainClass = false;
            var fragmentRequests = CreateFragmentRequests(objectType, objectId);

            // Requests are ranked by how many data queries apply to their class, and only the top
            // two are tried in the loop. A request with zero queries counts as allowed, but it is
            // reached here only if it ranks first or second. Example: counts 3, 0 and 1 sort to 3,
            // 1, 0, so the class with 0 queries is not tried in this loop.
            var fragmentRequestsWithDataQueries = fragmentRequests
                .Select(x => (fragmentRequest: x, dataQueries: GetDataQueries(x)))
                .OrderByDescending(x => x.dataQueries.Count())
                .ToList();

            // The highest-ranked request is kept for the final existence check.
            EntityFragmentRequest firstExistFragmentRequest = null;
            foreach (var (fragmentRequest, dataQueries) in fragmentRequestsWithDataQueries.Take(2))
            {
                if (firstExistFragmentRequest == null)
                    firstExistFragmentRequest = fragmentRequest;
                if (fragmentRequest.EntityClass.Equals(possibleMainClass, StringComparison.CurrentCultureIgnoreCase))
                    existPossibleMainClass = true;

                if (IsAllowedByDataQuery(fragmentRequest, dataQueries))
                    return;
            }


            // When the main class was not among the two requests tried, its request is found in
            // the full list and tested on its own.
            if (!existPossibleMainClass && IsAllowedByPossibleMainClassDataQuery(fragmentRequestsWithDataQueries, possibleMainClass))
                return;


            //default
            EnsureEntityDoesNotExist(firstExistFragmentRequest!);
        }

        private bool IsAllowedByPossibleMainClassDataQuery(
            List<(EntityFragmentRequest fragmentRequest, IEnumerable<DataQueryInfo> dataQueries)> fragmentRequestsWithDataQueries,
            string possibleMainClass)
        {
            // FirstOrDefault on a list of value tuples returns (null, null) when no entry matches,
            // and the next check detects that.
            var possibleMainClassFragmentRequest = fragmentRequestsWithDataQueries.FirstOrDefault(x =>
                x.fragmentRequest.EntityClass.Equals(possibleMainClass, StringComparison.InvariantCultureIgnoreCase));
            var isExistPossibleMainClassFragmentRequest =
                !(possibleMainClassFragmentRequest.fragmentRequest == null && possibleMainClassFragmentRequest.dataQueries == null);
            return isExistPossibleMainClassFragmentRequest && IsAllowedByDataQuery(possibleMainClassFragmentRequest.fragmentRequest,
                   possibleMainClassFragmentRequest.dataQueries);
        }

        private static List<EntityFragmentRequest> CreateFragmentRequests(ObjectType objectType, Guid objectId)
        {
            // Classes whose names end in ClassBase are preferred, apart from SPSCommonClassBase.
            var fragmentRequests = objectType.RelatedClassesSingleMandatory
                .Where(s => s.Name.EndsWith("ClassBase") && s.Name != "SPSCommonClassBase")
                .Select(s => CreateFragmentRequest(objectType.Name, s.Name, objectId))
                .ToList();

            // When no such class exists, non-node types fall back to every single mandatory
            // related class. Node types instead get one request on their main table.
            if (!fragmentRequests.Any())
                fragmentRequests =
                    objectType.BaseDataDefinition.ClassType != talnerex.SPS.DataLayer.Schema.ObjectClassType.NODE
                        ? objectType.RelatedClassesSingleMandatory.Select(x => CreateFragmentRequest(objectType.Name, x.Name, objectId)).ToList()
                        : new List<EntityFragmentRequest>(1)
                        {
                            CreateFragmentRequest(objectType.Name, objectType.BaseDataDefinition.MainTableName, objectId)
                        };
            return fragmentRequests;
        }

        private static EntityFragmentRequest CreateFragmentRequest(string typeName, string className, Guid objectId)
        {
            // Each request targets the single object id, limited to the given type name, and
            // selects only the ID column. That is enough because callers only test whether any
            // fragment comes back.
            return new EntityFragmentRequest
            {
                EntityClass = className,
                AllowedTypes = typeName,
                Ids = new[] { objectId },
                UseObjectId = true,
                DisplayExpression = "ID"
            };
        }

        /// <summary>
        /// Drops the last four characters, whatever they are, and appends ClassBase, so FooType
        /// becomes FooClassBase.
        /// </summary>
        private static string GetPossibleMainClass(string objTypeName) => objTypeName.Substring(0, objTypeName.Length - "Type".Length) + "ClassBase";

        /// <summary>
        /// Read permission alone is enough, and so is at least one content widget for the entity.
        /// Failing both logs the failure and throws.
        /// </summary>
        private void CheckCiPermissions(string entityName)
        {
            var permissions = securityManager.GetPermissions(entityName);
            if (permissions.CanRead)
                return;

            var contentWidgets = contentWidgetCommonService.GetWidgets(entityName);
            if (contentWidgets.Any())
                return;

            logger.Info("Entity access check failed. Entity: '" + entityName + "'. Reason: CI permissions");

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// Role names are compared against the biz-layer role constant without regard to case.
        /// </summary>
        private bool IsAllowedByRole() => userProfile.IsAdmin ||
                                         Array.Exists(userProfile.Roles, x => string.Equals(x, PandoraConsts.BizLayerRole.ToString(), StringComparison.InvariantCultureIgnoreCase));

        /// <summary>
        /// When a relation name is set, the queries come from the class at the far end of that
        /// relation, not from the request's own class. Audience is not checked here;
        /// IsAllowedByDataQuery checks it for each query.
        /// </summary>
        private IEnumerable<DataQueryInfo> GetDataQueries(EntityFragmentRequest request)
        {
            var entityClass = string.IsNullOrEmpty(request.RelationName)
                ? request.EntityClass
                : schemaService.GetObjectReferenceExpression(request.EntityClass, request.RelationName).EntityClassName;

            return dataQueryService.GetAllByClassNameWithoutAudienceCheck(entityClass);
        }

        /// <summary>
        /// Returns true on the first query that passes its audience check and still returns the
        /// object. Queries that fail the audience check are skipped rather than ending the search.
        /// The result is also true when the sequence is empty, so a class without data queries is
        /// unrestricted. It is false only when queries exist and none of them grants access.
        /// </summary>
        private bool IsAllowedByDataQuery(EntityFragmentRequest fragmentRequest, IEnumerable<DataQueryInfo> dataQueries)
        {
            var existsAnyDataQuery = false;
            foreach (var dataQuery in dataQueries)
            {
                logger.Debug($"Entity access check using DQ: '{dataQuery.Name}'({dataQuery.Id}). Entity: '{fragmentRequest.AllowedTypes}'");
                existsAnyDataQuery = true;
                if (!audienceManager.CheckAudience(dataQuery.Id))
                    logger.Debug(
                        $"Entity access failed using DQ: '{dataQuery.Name}'({dataQuery.Id}). Entity: '{fragmentRequest.AllowedTypes}'. Reason: audience");
                else
                {
                    var fragments = repository.GetEntityFragments(fragmentRequest, dataQuery).Fragments;
                    if (fragments.Any())
                        return true;

                    logger.Debug(
                        $"Entity access failed using DQ: '{dataQuery.Name}'({dataQuery.Id}). Entity: '{fragmentRequest.AllowedTypes}'. Reason: DQ filter");
                }
            }

            return !existsAnyDataQuery;
        }

        /// <summary>
        /// Runs without any data query, so it finds the object whatever the filters say. If nothing
        /// comes back, the method returns without throwing. If the object exists, every filter
        /// above has denied it, so access is refused.
        /// </summary>
        private void EnsureEntityDoesNotExist(EntityFragmentRequest fragmentRequest)
        {
            // check entity for existence, since it will not dependents on data queries
            var fragments = repository.GetEntityFragments(fragmentRequest).Fragments;
            if (!fragments.Any())
                return;

            logger.Info("Entity access check failed. Entity: '" + fragmentRequest.AllowedTypes + "'. Reason: DQs audience or filters");

            throw new UnauthorizedAccessException();
        }
    }
}
