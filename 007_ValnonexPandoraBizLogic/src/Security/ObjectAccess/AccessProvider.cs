using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Principal;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.TorreBex.TypeMapping;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Pandora.Contracts.Security.ObjectAccess;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Security.ObjectAccess
{
    /// <summary>
    /// Provides object-level access control for TorreBex applications (E-Mail, Teams) checking if users can access specific objects
    /// </summary>
    public class AccessProvider : IObjectAccessProvider
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISchemaService schemaService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IPrincipalManager principalManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IDependencyResolver resolver;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ILog log;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="schemaService">schemaService</param>
        /// <param name="principalManager">principalManager</param>
        /// <param name="resolver">resolver</param>
        /// <param name="log">log</param>
        public AccessProvider(ISchemaService schemaService, IPrincipalManager principalManager, IDependencyResolver resolver, ILog log)
        {
            this.schemaService = schemaService;
            this.principalManager = principalManager;
            this.resolver = resolver;
            this.log = log;
        }

        /// <summary>
        /// Checks whether the specified user is authorized to access the given objects in the respective RENVILIO solutions (E-Mail, Teams)
        /// if <paramref name="userId"/> is Guid.Empty, the method checks if the current user (from Claims) has access to the objects
        /// </summary>
        /// <param name="userId">The unique identifier of the user to check access for</param>
        /// <param name="objects">The array of objects to check access for</param>
        /// <returns>An array of CheckAccessResult objects indicating whether the user has access to each object</returns>
        /// <exception cref="ArgumentException">Thrown when input parameters are not defined</exception>
        public CheckAccessResult[] CheckAccess(Guid userId, CheckAccessObject[] objects)
        {
            log.Debug($"CheckAccess: Start checking access for userId: {userId}, objects count: {objects?.Length ?? 0}");
            var profile = resolver.Get<IPandoraUserProfile>();

            // only admin can set a user for the calls, otherwise the current User from Claims is used
            bool bIsAdmin = ((IUserOwnership)profile).IsAdmin;
            // Admins must name the user to check as, since their calls impersonate that user;
            // non-admins always run as themselves and any userId they pass is ignored.
            if (bIsAdmin && userId == Guid.Empty)
            {
                log.Error("CheckAccess: userId is empty");
                throw new ArgumentException("userId is not defined");
            }

            if (objects == null || objects.Length == 0)
            {
                log.Error("CheckAccess: objects is null");
                const string objectsName = nameof(objects);
                throw new ArgumentException(objectsName, $"{objectsName} is not defined");
            }

            var accessResults = new List<CheckAccessResult>();
            // One result per distinct ObjectId; a duplicate keeps the first occurrence, and every
            // result starts as denied, so an object whose type cannot be resolved stays denied.
            foreach (var obj in objects.DistinctBy(obj => obj.ObjectId))
            {
                // initially set all access results to false
                accessResults.Add(new CheckAccessResult
                {
                    ObjectId = obj.ObjectId,
                    HasAccess = false
                });
            }

            // user can check any object, but only has access if he has access to the object
            // EntityService (CR/Entity/GetFragments) only checks objects access for current user, user parameter seems not to be necessary
            var accessObjects = GetAccessObjectsInfo(objects);
            // Objects are grouped by main class so each class costs one fragment query, however
            // many objects or mapped types share it.
            var accessInfos = accessObjects.GroupBy(ao => ao.MainClass)
                .ToDictionary(
                    g => g.Key, g => g.SelectMany(ao => ao.ObjectIds).Distinct().ToList());

            // The caller's principal is captured before any switch so it can be put back after the
            // checks; the fragment service only evaluates access for the current principal.
            var currentPrincipal = this.principalManager.GetCurrentPrincipal();
            if (bIsAdmin)
            {
                log.Debug($"CheckAccess: Changing current principal to userId: {userId}");
                this.principalManager.SetPrincipal(userId);
            }

            try
            {
            var allowedAccessObjects = new List<AccessObjectInfo>();
            foreach (var kvp in accessInfos)
            {
                var mainClass = kvp.Key;
                var accessObjectIds = kvp.Value.ToArray();

                var request = new EntityFragmentRequest
                {
                    EntityClass = mainClass,
                    UseObjectId = true,
                    Ids = accessObjectIds,
                    Filter = null
                };

                var entityService = resolver.Get<IContentWidgetSecurityService>();
                var fragments = entityService.GetEntityFragments(request);
                // The fragment service returns only fragments the current principal may read, so
                // the set of returned ObjectIds is the set of allowed objects.
                var allowedObjectIds = new HashSet<Guid>(fragments.Fragments.Select(f => f.ObjectId));
                if (allowedObjectIds.Count == 0)
                {
                    log.Debug($"CheckAccess: No allowed objectIds found for mainClass: {mainClass}");
                    continue;
                }

                foreach (var objectId in accessObjectIds)
                {
                    bool hasAccess = allowedObjectIds.Contains(objectId);
                    // First cannot fail here: every id in accessInfos came from the input objects,
                    // and each distinct input ObjectId has a result.
                    var accessResult = accessResults.First(ar => ar.ObjectId == objectId);
                    accessResult.HasAccess = accessResult.HasAccess || hasAccess;
                }

                var allowedTypes = fragments.Fragments.GroupBy(f => f.EntityType)
                    .ToDictionary(g => g.Key, g => g.Select(f => f.ObjectId).Distinct().ToList());

                foreach (var type in allowedTypes)
                {
                    allowedAccessObjects.Add(new AccessObjectInfo
                    {
                        TypeName = type.Key,
                        MainClass = mainClass,
                        ObjectIds = type.Value
                    });
                }

            }

            // Only types with at least one accessible object are kept, so previews are loaded just
            // for types that can produce a link.
            var allowedTypeNames = allowedAccessObjects.Where(ao => ao.ObjectIds.Any(id => accessResults.Any(ar => ar.ObjectId == id && ar.HasAccess)))
                .Select(ao => ao.TypeName).Distinct().ToList();
            var allowedPreviews = GetAllowedPreviews(allowedTypeNames);

            log.Debug($"CheckAccess: allowed previews count: {allowedPreviews.Length}");
            // get the object links for the accessible elements
            foreach (var accessObject in allowedAccessObjects)
            {
                // Previews are matched by type name, not main class; several types under one main
                // class can each have their own detail views.
                var previews = allowedPreviews.Where(w => w.Entity == accessObject.TypeName);
                if (!previews.Any())
                {
                    // no access if no preview defined
                    foreach (var objectId in accessObject.ObjectIds)
                    {
                        var accessResult = accessResults.First(ar => ar.ObjectId == objectId);
                        accessResult.HasAccess = false;
                    }
                    continue;
                }

                foreach (var objectId in accessObject.ObjectIds)
                {
                    var accessResult = accessResults.First(ar => ar.ObjectId == objectId);
                    if (accessResult.HasAccess)
                    {
                        // Only objects still marked accessible get a link; an id listed under a
                        // type it is not actually of keeps the link from its real type.
                        accessResult.ObjectLink = GetObjectPreviewLink(objectId, accessObject.TypeName, previews.ToArray());
                    }
                }
            }

            }
            finally
            {
            // The principal is restored on every path, including when an exception is thrown
            // between the switch and here.
            if (bIsAdmin)
            {
                log.Debug($"CheckAccess: Restoring original principal");
                this.principalManager.SetPrincipal(currentPrincipal);
            }
            }

            return accessResults.ToArray();
        }

        /// <summary>
        /// Gets all allowed previews
        /// </summary>
        /// <param name="allowedTypeNames">allowedTypeNames</param>
        private ContentWidgetInfo[] GetAllowedPreviews(List<string> allowedTypeNames)
        {
            var commonService = resolver.Get<IContentWidgetCommonService>();
            var allWidgets = commonService.GetWidgets("all");
            // Only enabled detail-view widgets count as previews; other widget kinds or disabled
            // ones never grant a link.
            return allWidgets.Where(widget => widget.Enabled
                               && widget.WidgetType == ContentWidgetType.DetailView
                               && allowedTypeNames.Contains(widget.Entity))
                              .ToArray();
        }

        /// <summary>
        /// Converts CheckAccessObject array to AccessObjectInfo array
        /// </summary>
        /// <param name="objects">objects</param>
        /// <returns>AccessObjectInfo array</returns>
        private IEnumerable<AccessObjectInfo> GetAccessObjectsInfo(CheckAccessObject[] objects)
        {
            // The disposable security context covers all schema lookups for the input objects and
            // is released when the method returns.
            using (resolver.Get<IBizLogicSecurityContext>())
            {
                if (objects == null)
                {
                    return Array.Empty<AccessObjectInfo>();
                }
                var accessObjectsInfo = new List<AccessObjectInfo>();
                foreach (var obj in objects)
                {
                    var typeIds = GetDwpTypes(obj);

                    if (typeIds != null && typeIds.Any())
                    {
                        foreach (var typeId in typeIds)
                        {
                            var ti = schemaService.GetTypeById(typeId);
                            if (ti == null)
                            {
                                log.Error($"GetAccessObjectsInfo: TypeInfo not found for DWP TypeId: {typeId}");
                                continue;
                            }
                            accessObjectsInfo.Add(
                            new AccessObjectInfo
                            {
                                TypeName = ti.InternalName,
                                MainClass = ti.MainClassName,
                                ObjectIds = new List<Guid> { obj.ObjectId }
                            });
                        }
                    }
                }
                return accessObjectsInfo;
            }
        }

        /// <summary>
        /// Gets type IDs for a given access object based on CiName or AcomType mappings
        /// </summary>
        /// <param name="checkAccessObject">checkAccessObject</param>
        /// <returns>Collection of type IDs</returns>
        /// <exception cref="ArgumentException">Thrown when neither CiName nor AcomType are defined</exception>
        private IEnumerable<Guid> GetDwpTypes(CheckAccessObject checkAccessObject)
        {
            if (checkAccessObject == null)
            {
                return Array.Empty<Guid>();
            }

            // CiName wins over AcomType when both are set; note CiName is tested for empty only,
            // while AcomType is also treated as missing when it is whitespace.
            if (string.IsNullOrEmpty(checkAccessObject.CiName) && string.IsNullOrWhiteSpace(checkAccessObject.AcomType))
            {
                log.Error($"GetDwpTypes: Both CiName and AcomType are not defined");
                throw new ArgumentException($"Either CiName or AcomType must be defined for object '{checkAccessObject.ObjectId}'");
            }

            if (!string.IsNullOrEmpty(checkAccessObject.CiName))
            {
                var typeInfo = schemaService.GetTypeByName(checkAccessObject.CiName);
                if (typeInfo != null) return new[] { typeInfo.Id };

                log.Error($"GetDwpTypes: TypeInfo not found for DWP CI Name: {checkAccessObject.CiName}");
                return Array.Empty<Guid>();
            }

            if (string.IsNullOrWhiteSpace(checkAccessObject.AcomType))
            {
                return Array.Empty<Guid>();
            }
            var typeMappings = GetTypeMappings();
            // The AcomType key is compared case-insensitively, and one AcomType may map to several
            // type names; names the schema does not know are dropped.
            var typeIds = typeMappings.Where(typeMapping => string.Equals(typeMapping.Key, checkAccessObject.AcomType, StringComparison.InvariantCultureIgnoreCase))
                                     .SelectMany(t => t.Value)
                                     .Select(name => schemaService.GetTypeByName(name))
                                     .Where(t => t != null)
                                     .Select(t => t.Id);
            // typeIds is lazy, so Any here and the caller's later enumeration each run the schema
            // lookups again.
            if (typeIds.Any())
            {
                return typeIds;
            }

            log.Error($"GetDwpTypes: No DWP types mapped for AcomType: {checkAccessObject.AcomType}");
            return Array.Empty<Guid>();
        }

        /// <summary>
        /// Gets type mappings for TorreBex applications
        /// </summary>
        /// <returns>Dictionary of type mappings</returns>
        /// <exception cref="InvalidOperationException">Thrown when TorreBex type mappings are not configured</exception>
        private IDictionary<string, string[]> GetTypeMappings()
        {
            IDictionary<string, string[]> mappings;
            try
            {
                var mapping = this.resolver.Get<ITorreBexTypeMapping>();
                mappings = mapping.GetTypeMappings();
            }
            catch (Exception ex)
            {
                log.Error("GetTypeMappings: Failed to get type mappings from TorreBex", ex);
                throw;
            }
            // An empty or missing mapping is treated as a configuration error and thrown, rather
            // than silently denying every AcomType object.
            if (mappings == null || mappings.Count == 0)
            {
                log.Error("GetTypeMappings: No TorreBex type mappings found");
                throw new InvalidOperationException("TorreBex Type mappings are not configured");
            }
            return mappings;
        }

        /// <summary>
        /// Creates a preview link for an object
        /// </summary>
        /// <param name="objectId">The unique identifier of the object</param>
        /// <param name="typeName">The type name of the object</param>
        /// <param name="previews">Array of content widgets to determine the preview link and application context</param>
        /// <returns>The preview link or empty string if no suitable preview is found</returns>
        private string GetObjectPreviewLink(Guid objectId, string typeName, ContentWidgetInfo[] previews)
        {
            if ((previews == null) || previews.Length == 0)
            {
                return string.Empty;
            }

            // The highest Priority widget decides the link; among equal priorities the original
            // widget order is kept, since OrderByDescending is stable.
            var preview = previews.OrderByDescending(w => w.Priority).FirstOrDefault();
            if (preview == null)
            {
                return string.Empty;
            }

            var configurationProvider = resolver.Get<IConfigurationProvider>();
            var serverName = configurationProvider["Valnonex.ServiceLayer-discoveryHostName"];
            var applicationName = GetPreviewApplicationName(preview);
            var config = new
            {
                itemId = objectId,
                applicationId = preview.Id,
                type = typeName,
                action = "preview"
            };
            // The JSON is percent-escaped so it survives as a single query value; for example
            // braces and quotes become %7B and %22.
            var configJson = config.ToJson();
            var encoded = System.Uri.EscapeDataString(configJson);
            return $"https://{serverName}/wm/app-{applicationName}/?view-options={encoded}";
        }

        /// <summary>
        /// Gets the name of a Pandora application
        /// </summary>
        /// <param name="preview">preview</param>
        private string GetPreviewApplicationName(ContentWidgetInfo preview)
        {
            const string SELF_SERVICE_PORTAL = "SelfServicePortal";
            var sspAppId = new Guid("570aac3d-1e3c-e511-14a9-00248cfe5192"); // SELF_SERVICE_PORTAL_APP_GUID
            if (preview == null)
            {
                log.Debug($"GetPreviewApplicationName: preview is null");
                return string.Empty;
            }
            // A widget without application ids is shown in the self-service portal.
            if (string.IsNullOrEmpty(preview.Applications))
            {
                return SELF_SERVICE_PORTAL;
            }
            var applications = preview.Applications.ToString()
                .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Guid.TryParse(s.Trim(), out var guid) == true ? guid : Guid.Empty)
                .Where(s => s != Guid.Empty);

            // The self-service portal wins whenever it is listed, in any position; otherwise the
            // first parseable id decides, and unparseable entries are skipped.
            bool hasSspId = applications.Contains(sspAppId);
            // If every entry fails to parse, applications is empty and First throws;
            // GetApplicationName returns null for an unknown id, leaving an empty segment in the
            // link.
            return hasSspId ? SELF_SERVICE_PORTAL : GetApplicationName(applications.First());
        }

        /// <summary>
        /// Gets the name of an Pandora application
        /// </summary>
        /// <param name="applicationId">applicationId</param>
        /// <returns>application name or null if not found</returns>
        private string GetApplicationName(Guid applicationId)
        {
            var appService = this.resolver.Get<IApplicationService>();
            var application = appService.Get(applicationId);
            return application?.Name;
        }

    }
}
