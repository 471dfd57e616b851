/*
 * Decides whether a caller may invoke a published web API operation, and maps controller methods
 * to loaded operation descriptors. The constructor starts a background load that fills the
 * operation maps and the published-flag cache, then signals _locker; both public entry points wait
 * up to ten minutes for that signal. The published flags are then refreshed incrementally, at most
 * once per interval, using the highest timestamp seen. IsMethodAllowed refuses unknown or
 * unpublished services, then gathers audiences for the operation, its service and any matching
 * action named in the mx-action header; an IM42Principal passes if any of these audiences accepts
 * it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Valnonex.Common.ModelsExtensions;
using Valnonex.DataLayer.Expression;
using Valnonex.DataLayer.Persistence;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Services.Description.Contracts;
using Valnonex.Common.Json;
using Valnonex.Persistence.Contracts;
using MemberInfo = System.Reflection.MemberInfo;

namespace Valnonex.Pandora.BizLogic.Help
{
    public class WebServiceRepositorySecurity : IWebServiceRepositorySecurity
    {
        private const string ActionContextHeaderName = "mx-action";
        
        private readonly IServiceOperationRepository _serviceOperationRepository;
        private readonly IServiceRepository _serviceRepository;
        private readonly IAudienceManager _audienceManager;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IDependencyResolver _resolver;
        private readonly IActionService _actionService;
        private readonly IContentWidgetCommonService _contentWidgetCommonService;

        /// <summary>
        /// Loaded operations keyed by UniqKey. The second map keys them by lower-cased
        /// implementation type, where a later operation of the same type replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, OperationDescriptorEx> _operations = new Dictionary<string, OperationDescriptorEx>();
        private readonly Dictionary<string, OperationDescriptorEx> _servicesByType = new Dictionary<string, OperationDescriptorEx>();

        /// <summary>
        /// Highest service timestamp seen so far, passed to the repository so that each refresh
        /// asks only for later changes.
        /// </summary>
        private long _maxTimeStamp;

        /// <summary>
        /// Starts unset and is set once after loading finishes or fails, releasing every waiter.
        /// </summary>
        private readonly ManualResetEvent _locker = new ManualResetEvent(false);

        /// <summary>
        /// Starts at construction time, so the first incremental refresh waits a full interval
        /// after the initial load.
        /// </summary>
        private DateTime _lastCheckTime = DateTime.UtcNow;
        private readonly TimeSpan _checkInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Maps a service object id to its published flag; all reads and writes lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<Guid, bool> _publishedServices = new Dictionary<Guid, bool>();

        /// <summary>
        /// Web API attribute types are resolved by name at runtime, so this assembly needs no
        /// compile-time reference to System.Web.Http.
        /// </summary>
        private readonly Type _routeTemplateType = Type.GetType("System.Web.Http.RouteAttribute, System.Web.Http");
        private readonly Type _httpGetAttribute = Type.GetType("System.Web.Http.HttpGetAttribute, System.Web.Http");
        private readonly Type _httpPostAttribute = Type.GetType("System.Web.Http.HttpPostAttribute, System.Web.Http");
        private readonly Type _httpPutAttribute = Type.GetType("System.Web.Http.HttpPutAttribute, System.Web.Http");
        private readonly Type _httpDeleteAttribute = Type.GetType("System.Web.Http.HttpDeleteAttribute, System.Web.Http");

        public WebServiceRepositorySecurity(
            IServiceOperationRepository serviceOperationOperationRepository,
            IServiceRepository serviceRepository,
            IAudienceManager audienceManager,
            IPandoraUserProfile userProfile,
            IDependencyResolver resolver,
            IActionService actionService,
            IContentWidgetCommonService contentWidgetCommonService)
        {
            _serviceOperationRepository = serviceOperationOperationRepository;
            _serviceRepository = serviceRepository;
            _audienceManager = audienceManager;
            _userProfile = userProfile;
            _resolver = resolver;
            _actionService = actionService;
            _contentWidgetCommonService = contentWidgetCommonService;

            // The finally block sets _locker even when LoadOperations throws, so waiting callers
            // are not held for the full timeout.
            Task.Run(() =>
            {
                try
                {
                    LoadOperations();
                }
                finally
                {
                    _locker.Set();
                }
            });
        }

        public bool IsMethodAllowed(Guid operationId, Guid serviceObjId, IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            AudienceInfo audienceInfo = null;
            var audienceInfos = new List<AudienceInfo>();
            
            // Waits for the initial load, as GetPublishedWebApiOperation does, then refreshes the
            // published flags at most once per minute before they are read.
            _locker.WaitOne(TimeSpan.FromMinutes(10));
            CheckServicesIsPublishedChanged();


            bool isPublished;
            bool isKnown;
            // An unknown service id is treated like an unpublished one and refused before any
            // audience lookup.
            lock (_publishedServices)
            {
                isKnown = _publishedServices.TryGetValue(serviceObjId, out isPublished);
            }
            if (!isKnown || !isPublished)
            {
                return false;
            }

            using (_resolver.Get<IBizLogicSecurityContext>())
            {
                // With an empty operation id no audience is collected. Callers that are not
                // IM42Principal are then refused, and IM42Principal callers are checked against a
                // null audience.
                if (operationId != Guid.Empty)
                {
                    audienceInfo = _audienceManager.GetAggregatedAudience(new[] { operationId });
                    
                    audienceInfos.Add(audienceInfo);
                    audienceInfos.Add(_audienceManager.GetAggregatedAudience(new[] { serviceObjId }));
                    
                    Guid id;
                    // The action's audience counts only when the header names an action bound to
                    // this same operation.
                    if (IsActionContext(operationId, headers, out id))
                    {
                        audienceInfos.Add(_audienceManager.GetAggregatedAudience(new[] { id }));
                    }
                }
            }

            // For other principals only the operation's own Unrestricted flag decides; service and
            // action audiences are ignored.
            if (!(Thread.CurrentPrincipal is IM42Principal))
            {
                return audienceInfo?.Unrestricted ?? false;
            }
            return CheckAudience(audienceInfos);
        }

        public void ResetPublishedServicesCache()
        {
            // MinValue makes the interval test pass and a zero timestamp asks for every change, so
            // the call below reloads all published flags.
            _lastCheckTime = DateTime.MinValue;
            _maxTimeStamp = 0L;
            CheckServicesIsPublishedChanged();
        }

        /// <summary>
        /// The interval test runs once without the lock as a fast path and again inside it, so only
        /// one thread queries per interval. For example, with the last check at 0 s, a call at 40 s
        /// gives −20 s ≤ 0 and is skipped, while a call at 65 s gives 5 s &gt; 0 and refreshes.
        /// </summary>
        private void CheckServicesIsPublishedChanged()
        {
            var currentTime = DateTime.UtcNow;
            if (currentTime - _checkInterval <= _lastCheckTime)
            {
                return;
            }

            lock (_publishedServices)
            {
                var dif = currentTime - _checkInterval;
                if (dif <= _lastCheckTime)
                {
                    return;
                }

                // The check time is moved before querying, so a query that throws still waits a
                // full interval before the next try.
                _lastCheckTime = currentTime;
                var services = _serviceRepository.GetServicesWithUpdatedIsPublished(_maxTimeStamp);
                foreach (var service in services)
                {
                    _publishedServices[service.ObjectId] = service.IsPublished;
                    if (service.TimeStamp > _maxTimeStamp)
                    {
                        _maxTimeStamp = service.TimeStamp;
                    }
                }
            }
        }

        private bool CheckAudience(ICollection<AudienceInfo> audienceInfos)
        {
            // One accepting audience is enough; an empty list is checked once with a null
            // audience.
            return audienceInfos.Any() ? audienceInfos.Any(audienceInfo => _audienceManager.CheckAudience(_userProfile, audienceInfo)) : _audienceManager.CheckAudience(_userProfile, null);
        }

        /// <summary>
        /// Reads the first value of the mx-action header, with the name matched case-insensitively,
        /// as a JSON string array and parses its first element as the action id. objectId keeps the
        /// parsed id even when the action then fails to match. The result is true only when the
        /// action's service operation, or else its wizard widget's operation, equals operationId.
        /// </summary>
        private bool IsActionContext(Guid operationId, IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers, out Guid objectId)
        {
            objectId = Guid.Empty;
            // When no header matches, FirstOrDefault yields a default pair whose Value is null,
            // and the null-conditional chain returns null.
            var actionContextHeaderValue = headers?.FirstOrDefault(s => s.Key != null && s.Key.Equals(ActionContextHeaderName, StringComparison.OrdinalIgnoreCase)).Value?.FirstOrDefault();

            if (string.IsNullOrWhiteSpace(actionContextHeaderValue))
                return false;

            var actionContextValues = actionContextHeaderValue.FromJson<string[]>();
            
            var actionContextValue = actionContextValues.FirstOrDefault();
            if(string.IsNullOrWhiteSpace(actionContextValue))
                return false;
            
            if(!Guid.TryParse(actionContextValue, out objectId))
                return false;
            
            var action = _actionService.GetAction(objectId);
            if (action != null)
            {
                var serviceOperation = action.ServiceOperation?.ServiceOperation;
                if (serviceOperation == null)
                {
                    var contentWidgetId = action.Widget?.Id;
                    var wizardWidget = (contentWidgetId != null ? _contentWidgetCommonService.GetWidget(contentWidgetId.Value) : null) as ContentWidgetWizard;
                    if (wizardWidget != null && wizardWidget.ServiceOperation != Guid.Empty)
                    {
                        serviceOperation = wizardWidget.ServiceOperation;
                    }
                }

                return serviceOperation.HasValue && serviceOperation.Value == operationId;
            }
            return false;
        }
        
        /// <summary>
        /// Builds a descriptor from the method's attributes and returns the loaded one with the
        /// same UniqKey if present. Otherwise any loaded operation of the same declaring type,
        /// compared in lower case, supplies its service ids and route prefix to the new descriptor.
        /// It returns null when neither matches or when the method has no HTTP verb.
        /// </summary>
        public OperationDescriptor GetPublishedWebApiOperation(MethodInfo operation)
        {
            _locker.WaitOne(TimeSpan.FromMinutes(10)); //wait 10 minutes to long load
            var result = GetOperationDescriptor(operation);
            
            if (result == null)
            {
                return null;
            }

            var uniqKey = result.UniqKey;

            OperationDescriptorEx val;
            if (_operations.TryGetValue(uniqKey, out val))
            {
                return val;
            }

            OperationDescriptorEx op;
            if (_servicesByType.TryGetValue(result.ImplementationType.ToLower(), out op))
            {
                result.ServiceObjId = op.ServiceObjId;
                result.ServiceId = op.ServiceId;
                result.ServiceRoutePrefix = op.ServiceRoutePrefix;
                return result;
            }

            return null;
        }



        /// <summary>
        /// Runs once on the background task. Operations whose route is api/{controller} in any case
        /// get an empty route and are skipped when an entry with their key is already stored. Null
        /// routes and routes starting with ? also become empty but always overwrite. Each operation
        /// also seeds the published cache and the timestamp high-water mark, and any exception is
        /// logged and swallowed, keeping whatever was loaded before it.
        /// </summary>
        private void LoadOperations()
        {
            using (_resolver.Get<IBizLogicSecurityContext>())
            {
                try
                {
                    _serviceOperationRepository
                                           .LoadOperations()
                                           .ToList()
                                           .ForEach(operation =>
                                           {
                                               if (operation.RouteTemplate?.Equals("api/{controller}", StringComparison.InvariantCultureIgnoreCase) ?? false)
                                               {
                                                   operation.RouteTemplate = "";
                                                   OperationDescriptorEx val;
                                                   if (_operations.TryGetValue(operation.UniqKey, out val))
                                                   {
                                                       return;
                                                   }
                                               }
                                               else if (operation.RouteTemplate == null || operation.RouteTemplate.StartsWith("?"))
                                               {
                                                   operation.RouteTemplate = "";
                                               }

                                               _operations[operation.UniqKey] = operation;
                                               _servicesByType[operation.ImplementationType.ToLower()] = operation;
                                               // Locked because the published cache is shared with
                                               // the refresh path in
                                               // CheckServicesIsPublishedChanged.
                                               lock (_publishedServices)
                                               {
                                                   _publishedServices[operation.ServiceObjId] = operation.IsPublished;
                                                   if (operation.TimeStamp > _maxTimeStamp)
                                                   {
                                                       _maxTimeStamp = operation.TimeStamp;
                                                   }
                                               }
                                           });
                }
                catch (Exception exception)
                {
                    _resolver.Get<Valnonex.Common.ILog>().Error("Could not load services", exception);
                }
            }
        }

        /// <summary>
        /// The route template comes from the Route attribute's Template property by reflection, or
        /// is empty without one. A supplied method skips verb detection; otherwise a method with no
        /// resolvable verb yields null.
        /// </summary>
        private OperationDescriptorEx GetOperationDescriptor(MethodInfo operation, string method = null)
        {
            var routeTemplateAttribute = operation.GetCustomAttribute(_routeTemplateType);
            var template = routeTemplateAttribute != null ? _routeTemplateType.GetProperty("Template").GetValue(routeTemplateAttribute).ToString() : "";
            if (string.IsNullOrEmpty(method))
            {
                method = GetHttpType(operation, template);
                if (string.IsNullOrEmpty(method))
                {
                    return null;
                }
            }

            var result = new OperationDescriptorEx
            {
                ActionName = operation.Name,
                HttpMethod = method,
                RouteTemplate = template,
                ImplementationType = operation.DeclaringType.FullName
            };

            return result;
        }
        
        /// <summary>
        /// Verb attributes are checked in the order GET, POST, PUT, DELETE and the first found
        /// wins. A method with none but with a route template defaults to GET, and one with neither
        /// gets null.
        /// </summary>
        private string GetHttpType(MemberInfo operation, string template)
        {
            if (operation.GetCustomAttribute(_httpGetAttribute) != null)
            {
                return "GET";
            }

            if (operation.GetCustomAttribute(_httpPostAttribute) != null)
            {
                return "POST";
            }

            if (operation.GetCustomAttribute(_httpPutAttribute) != null)
            {
                return "PUT";
            }

            if (operation.GetCustomAttribute(_httpDeleteAttribute) != null)
            {
                return "DELETE";
            }

            return string.IsNullOrEmpty(template) ? null : "GET";
        }
    }
}
