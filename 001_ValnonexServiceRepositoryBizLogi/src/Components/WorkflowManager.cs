/*
 * Starts workflows on request or for an action, restarts or resumes aborted workflow processes,
 * starts sub-workflows, and describes a workflow's arguments as an HTTP operation. A start request
 * first passes a permission check. It then looks up the workflow's name and title, converts the
 * JSON arguments against the workflow's declared argument types, and ends in
 * StartWorkflowInternal, which queues the start as a background operation and returns its async
 * result. Reanimation reads the tracked state of each process and decides, per process, whether to
 * restart it from its stored input arguments or resume it at a bookmark. Only the injected
 * services are held between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components;
using IDbProvider = Valnonex.ServiceRepository.Contracts.Components.IDbProvider;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Workflows.Contracts;
using Valnonex.Workflows.Contracts.Monitoring;
using Valnonex.Workflows.Contracts.Process;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Workflow.Executor;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.Security;
using Valnonex.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class WorkflowManager : IWorkflowManager
    {
        private readonly IXamlComponentService _xamlComponentService;
        private readonly IProcessTrackingService _processTrackingService;
        private readonly IWorkflowProcessTrackingManager _workflowProcessTrackingManager;
        private readonly IDbProvider _dbProvider;
        private readonly IBackgroundProcessManager _processManager;
        private readonly IAudienceManager _audienceManager;
        private readonly IWorkflowInstanceService _workflowInstanceService;
        private readonly WorkflowEngineFactory _workflowEngineFactory;
        private readonly InputArgumentsConverter _argsConverter;
        private readonly ILog _log;

        public WorkflowManager(IXamlComponentService xamlComponentService,
                               IProcessTrackingService processTrackingService,
                               IWorkflowProcessTrackingManager workflowProcessTrackingManager,
                               IDbProvider dbProvider,
                               IBackgroundProcessManager processManager,
                               IAudienceManager audienceManager,
                               IWorkflowInstanceService workflowInstanceService,
                               WorkflowEngineFactory workflowEngineFactory,
                               InputArgumentsConverter argsConverter,
                               ILog log)
        {
            _xamlComponentService = xamlComponentService;
            _processTrackingService = processTrackingService;
            _workflowProcessTrackingManager = workflowProcessTrackingManager;
            _dbProvider = dbProvider;
            _processManager = processManager;
            _audienceManager = audienceManager;
            _workflowInstanceService = workflowInstanceService;
            _workflowEngineFactory = workflowEngineFactory;
            _argsConverter = argsConverter;
            _log = log;
        }

        public StartAsyncOperationResult StartWorkflow(Guid workflowId, object arguments, IEnumerable<KeyValuePair<string, IEnumerable<string>>> parameters = null)
        {
            // Reuses the array when the caller already passed one, and otherwise materializes the
            // sequence once, because it is read twice: by the permission check and by the
            // related-objects lookup. A null sequence stays null.
            var parametersArray = parameters as KeyValuePair<string, IEnumerable<string>>[] ?? parameters?.ToArray();
            // Permission is checked before any database work, so a caller without permission gets
            // UnauthorizedAccessException and nothing is read.
            CheckStartWorkflowPermissions(parametersArray);

            DataTable wfData;
            string wfName;
            string wfTitle;
            var args = new List<WorkflowArgument>();
            WorkflowArgumentDescriptor[] wfDescriptions;
            // The lookup, the argument conversion and the start request all run inside this
            // security context scope, which is disposed when the method returns or throws.
            using (new SpsBizLogicSecurityContext())
            {
                wfData = _dbProvider.GetUnsecureData("PLSLComponentClassBase", "Name AS Name, Title AS Title",
                    $"[Expression-ObjectID] = '{workflowId}'");

                // An unknown ID ends the call with a plain Exception before any argument is read.
                if (wfData.Rows.Count == 0)
                {
                    throw new Exception($"Workflow with ID = '{workflowId}' not found");
                }

                wfName = (string) (wfData.Rows[0]["Name"]);
                wfTitle = (string) (wfData.Rows[0]["Title"]);
                wfDescriptions = _xamlComponentService.GetComponentArguments(workflowId);

                string wfMetaInfo = null;
                // Arguments are converted only when the workflow declares descriptors and the
                // caller passed a JObject. Any other argument object leaves the list empty, and
                // the workflow still starts.
                if (wfDescriptions != null && arguments is JObject arg)
                {
                    foreach (var desc in wfDescriptions.Where(a => a.Direction == ArgumentDirection.In || a.Direction == ArgumentDirection.InOut))
                    {
                        // Type.GetType returns null when the name can't be resolved; that case is
                        // handled in the value choice below.
                        var argType = Type.GetType(desc.TypeName);
                        try
                        {
                            // An argument missing from the JSON is skipped rather than passed as a
                            // default, so the workflow receives no entry for it.
                            if (!arg.TryGetValue(desc.Name, out var parameterJToken))
                            {
                                continue;
                            }

                            // Guid.Empty is used in two cases: the declared type can't be
                            // resolved, or a Guid argument arrives as JSON null. For example,
                            // {"OwnerId": null} declared as System.Guid becomes Guid.Empty instead
                            // of a conversion error. Every other value is converted to the
                            // declared type by ToObject.
                            var value = (argType == null || (argType == typeof(Guid) && parameterJToken.Type == JTokenType.Null))
                                            ? Guid.Empty
                                            : parameterJToken.ToObject(argType);

                            args.Add(new WorkflowArgument(desc.Name, value));
                        }
                        catch (Exception e)
                        {
                            // A value that fails conversion is logged at Info level and left out,
                            // and the start goes on with the remaining arguments.
                            LogFactory.GetLogger().Info($"Error in parsing argument '{desc.Name}' for starting Workflow '{wfName}'. Error: {e}");
                        }
                    }
                }

                // "Meta Info" is read regardless of the descriptors, so it is passed on even when
                // the workflow declares no arguments, as long as the input is a JObject.
                if (arguments is JObject obj && obj.TryGetValue("Meta Info", out var metaInfoToken))
                {
                    wfMetaInfo = metaInfoToken.ToString();
                }

                // The parameter holds a JSON array of ObjectReference. A null, empty or whitespace
                // value gives null references; this covers both an absent key (null) and no
                // parameters at all (string.Empty).
                var mxRelatedObjects = GetValuesFromParameters("mx-RelatedObjects", parametersArray);
                return StartWorkflowInternal(wfName, wfTitle, args,
                    string.IsNullOrWhiteSpace(mxRelatedObjects) ? null : JsonConvert.DeserializeObject<List<ObjectReference>>(mxRelatedObjects).ToArray(),
                    wfMetaInfo);
            }
        }

        public void WorkflowProcessReanimate(Guid[] workflowInstanceIds, bool reanimateAborted)
        {
            var wfProcessesInfo = _processTrackingService.GetProcessesStateInfo(workflowInstanceIds);
            // Keeps only Aborted processes. UserTerminated ones are kept only when
            // reanimateAborted is true. Each kept process must also be Persisted or have a nonzero
            // InstanceId. For example, with reanimateAborted false an Aborted/UserTerminated
            // process is dropped; with true it is kept if its InstanceId is set.
            wfProcessesInfo = wfProcessesInfo
                .Where(s => s.State == WorkflowProcessTrackingState.Aborted
                    && (reanimateAborted ||
                        s.StateReason != WorkflowProcessTrackingStateReason.UserTerminated)
                    && (s.StateReason == WorkflowProcessTrackingStateReason.Persisted || s.InstanceId != Guid.Empty))
                .ToArray();

            // Processes suspended by the factory are resumed together by process ID; Resume
            // receives an empty array when there are none.
            _workflowInstanceService.Resume(wfProcessesInfo.Where(p => p.StateReason == WorkflowProcessTrackingStateReason.SuspendedByFactory)
                .Select(p => p.ProcessId)
                .ToArray());

            var persistedProcesses = wfProcessesInfo.Where(p => p.StateReason != WorkflowProcessTrackingStateReason.SuspendedByFactory);
            foreach (var p in persistedProcesses)
            {
                // Persisted processes, and user-terminated ones with no persistence point, start
                // over. They reuse their process ID and workflow version, with the input arguments
                // deserialized from the tracked XML.
                if (p.StateReason == WorkflowProcessTrackingStateReason.Persisted || (p.StateReason == WorkflowProcessTrackingStateReason.UserTerminated && !p.HasPersistencePoint))
                {
                    var arguments = DeserializeArguments(p.InputArguments);

                    var proxy = _workflowEngineFactory.CreateByWorkflow(p.WorkflowId);
                    proxy.RestartWorkflow(p.ProcessId, arguments, p.WorkflowVersionId);
                }

                else if (p.StateReason == WorkflowProcessTrackingStateReason.AbortedByApp || (p.StateReason == WorkflowProcessTrackingStateReason.UserTerminated && p.HasPersistencePoint))
                {
                    // AbortedByApp processes, and user-terminated ones with a persistence point,
                    // resume at their stored bookmark on the engine created for their instance ID.
                    // A process with any other reason that got past the filter gets no action.
                    var proxy = _workflowEngineFactory.Create(p.InstanceId);
                    var bookmarkArgument = DeserializeBookmarkArguments(p.BookmarkInputArguments);
                    proxy.ResumeWorkflow(p.InstanceId, p.ProcessId, p.BookmarkName, bookmarkArgument);
                }
            }
        }

        /// <summary>
        /// The factory activator is resolved from the service locator on each call. The proxy is
        /// built from the caller's name, version, ID, monitoring level and binaries hash. The Guid
        /// returned is the one the proxy's StartSubWorkflow returns.
        /// </summary>
        public Guid StartSubWorkflow(StartSubWorkflowData subWfData)
        {
            var activator = ServiceLocator.Current.GetInstance<IWorkflowFactoryActivator>();
            var proxy = activator.Create(subWfData.WorkflowName, subWfData.VersionId, subWfData.WorkflowId,
                                         subWfData.MonitoringLevel, subWfData.BinariesHash);

            return proxy.StartSubWorkflow(_argsConverter.ReadArgumentsFromJson(subWfData.Arguments), subWfData.RelatedObjects, subWfData.Callback);
        }

        /// <summary>
        /// Access is granted by audience membership, either for the fixed system action or for the
        /// action whose ID is embedded in the "mx-Action" parameter. When neither grants access,
        /// the denial is logged and thrown as UnauthorizedAccessException.
        /// </summary>
        private void CheckStartWorkflowPermissions(IEnumerable<KeyValuePair<string, IEnumerable<string>>> parameters = null)
        {
            const string action = "GetWorkflowDescriptor";
            var systemAction = new Guid("BC7701B3-F7C6-C946-673F-08D5178296A3");

            var userName = Thread.CurrentPrincipal.Identity.Name;

            if (_audienceManager.CheckAudience(systemAction))
            {
                return;
            }

            var mxAction = GetValuesFromParameters("mx-Action", parameters);
            string actionName = action;

            // The value must be at least 39 characters long, and the 36 characters starting at
            // index 2 must parse as a Guid. A 38-character value is rejected even if a Guid sits
            // at that position.
            if (mxAction?.Length > 38 && Guid.TryParse(mxAction.Substring(2, 36), out var actionId))
            {
                if (_audienceManager.CheckAudience(actionId))
                {
                    return;
                }
                try
                {
                    // The name is looked up only for the error message; if the lookup throws, the
                    // label stays "GetWorkflowDescriptor".
                    actionName = GetActionNameById(actionId);
                }
                catch (Exception ex)
                {

                    _log.Error($"Action {actionId} name not found. {ex.Message}");
                }
            }

            var errMsg = $"Running Workflow is not granted for user \"{userName}\". Action - [{actionName}]";
            _log.Error(errMsg);
            throw new UnauthorizedAccessException(errMsg);
        }

        /// <summary>
        /// Returns string.Empty when there are no parameters at all, but null when the key is
        /// absent or its value list is empty. With duplicate keys, only the first pair's first
        /// value counts.
        /// </summary>
        private static string GetValuesFromParameters(string key, IEnumerable<KeyValuePair<string, IEnumerable<string>>> parameters)
        {
            return parameters == null
                       ? string.Empty
                       : parameters.Where(x => x.Key == key).Select(x => x.Value.FirstOrDefault()).FirstOrDefault();
        }

        /// <summary>
        /// Runs a direct text query and returns the first column of the first row as a string, or
        /// string.Empty when no row matches.
        /// </summary>
        private static string GetActionNameById(Guid id)
        {
            DataSet ds = new DataSet();
            string result = string.Empty;

            var sqlText = $"select [Name] from [PDRActionClassBase] where [Expression-ObjectID]='{id}' ";
            DirectDbCommand.FillDataSet(
                command =>
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = sqlText;
                }, ds);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                result = ds.Tables[0].Rows[0].ItemArray.FirstOrDefault()?.ToString();
            }

            return result;
        }

        /// <summary>
        /// One StartWorkflowOperation is shared by the start callback and UpdateAction, so progress
        /// updates report on the same operation that ran. The callback sets a localized operation
        /// name that includes the workflow title. It then opens its own security context, runs
        /// Execute, and stores the result in info.Data.
        /// </summary>
        private StartAsyncOperationResult StartWorkflowInternal(string wfName, string wfTitle, List<WorkflowArgument> arguments,
            ObjectReference[] references = null, string metaInfo = null)
        {
            var startWorkflowOperation = new StartWorkflowOperation(_workflowProcessTrackingManager, _processTrackingService) { ObjectReferences = references };

            var op = _processManager.StartNew(info =>
            {
                info.OperationName = string.Format(GRM.GetString(typeof(WorkflowManager), "OperationName"), wfTitle);
                using (new SpsBizLogicSecurityContext())
                {
                    info.Data = startWorkflowOperation.Execute(wfName, arguments, metaInfo);
                }
            });

            op.UpdateAction = startWorkflowOperation.UpdateProcessInfo;

            // Wraps the background operation into the async result returned to the caller, under a
            // localized message name.
            var operationResult = _processManager.CreateAsyncOperation(op, info =>
            {
                info.OperationName = GRM.GetString(typeof(WorkflowManager), "MessageName");
            });

            return operationResult;
        }

        public StartAsyncOperationResult StartWorkflowAction(Guid actionId, Dictionary<Guid, string> objects)
        {
            // An empty ID is rejected with ArgumentNullException before any query runs.
            if (actionId == Guid.Empty)
            {
                throw new ArgumentNullException("actionId");
            }

            DataRow action;
            using (new SpsBizLogicSecurityContext())
            {
                // Reads the name and title of the workflow linked to the action; only the first
                // matching row is used.
                var query =
                    _dbProvider.GetUnsecureData("PDRActionClassBase", "Workflow.Name AS Name, Workflow.Title AS Title",
                                  $"[Expression-ObjectID] = '{actionId}'").Rows.Cast<DataRow>();
                action = query.FirstOrDefault();

                // Continues only when the action row exists and its workflow name is a string. A
                // missing row or a DBNull name falls through to the exception below.
                if (action?["Name"] is string)
                {
                    if (objects == null) objects = new Dictionary<Guid, string>();
                    // With no objects given, the action itself becomes the only context object,
                    // typed "PDRActionType". A non-null empty dictionary from the caller is filled
                    // in place.
                    if (objects.Count == 0)
                    {
                        objects.Add(actionId, "PDRActionType");
                    }

                    // All contexts share one UTC timestamp and the interactive user's fragment ID.
                    var createdDate = DateTime.UtcNow;
                    object user = SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID;

                    var objectContextes =
                        objects.Select(pair =>
                                       new ObjectActionContext
                                       {
                                           ID = pair.Key,
                                           CI = SPSDataEngineSchemaReader.TypeGetIDFromName(pair.Value),
                                           Created = createdDate,
                                           User = user
                                       }).ToArray();

                    var arguments = new List<WorkflowArgument> { new WorkflowArgument("ObjectContexts", objectContextes) };
                    // The same objects are attached to the operation as entity references, with
                    // IDs and type IDs matching the contexts.
                    var refEntities = objectContextes
                        .Select(ctx => new ObjectReference
                        {
                            ObjectId = ctx.ID,
                            TypeId = ctx.CI,
                            Type = ObjectType.Entity
                        }).ToArray();
                    return StartWorkflowInternal((string)action["Name"], action["Title"].ToString(), arguments, refEntities);

                }

                throw new Exception($"No definition of Workflow is found for action '{actionId}'");
            }
        }
        
        /// <summary>
        /// Describes the workflow as a POST to api/workflow/start/{id}, using GetData rather than
        /// GetUnsecureData. The request contract is built from In and InOut arguments and the
        /// response contract from Out and InOut arguments, so an InOut argument appears in both.
        /// Without descriptors, the descriptor is returned with no contracts.
        /// </summary>
        public OperationDescriptor GetWorkflowDescriptor(Guid workflowId)
        {
            using (new SpsBizLogicSecurityContext())
            {
                var wfData = _dbProvider.GetData("PLSLXamlComponentClassBase", "T(PLSLComponentClassBase).Name AS Name, [Expression-ObjectID] AS WorkflowID",
                    $"[Expression-ObjectID] = '{workflowId}'");

                if (wfData.Rows.Count == 0)
                {
                    throw new Exception($"Workflow with ID = '{workflowId}' not found");
                }
                
                var wfId = (Guid)wfData.Rows[0]["WorkflowID"];
                const string httpMethod = "POST";

                var operationDescriptor = new OperationDescriptor
                {
                    Id = wfId,
                    ActionName = (string)wfData.Rows[0]["Name"],
                    HttpMethod = httpMethod,
                    RelativePath = $"api/workflow/start/{wfId}"
                };


                var wfDescriptions = _xamlComponentService.GetComponentArguments(workflowId);

                if (wfDescriptions == null)
                {
                    return operationDescriptor;
                }

                var memberDescriptor = new MemberDescriptor
                {
                    TypeDescriptor = new WorkflowTypeDescriptor(wfDescriptions.Where(a => a.Direction == ArgumentDirection.In || a.Direction == ArgumentDirection.InOut)) { Type = "RequestContract" }
                };

                // Each contract gets its own DescribeOptions. Its ContractInfo becomes the
                // contract object, which is then given the described member.
                var requestContractInfo = new DescribeOptions();
                operationDescriptor.RequestContract = requestContractInfo.ContractInfo;
                operationDescriptor.RequestContract.ContractDescriptor = memberDescriptor.DescribeMember(requestContractInfo);

                memberDescriptor = new MemberDescriptor
                {
                    TypeDescriptor = new WorkflowTypeDescriptor(wfDescriptions.Where(a => a.Direction == ArgumentDirection.Out || a.Direction == ArgumentDirection.InOut)) { Type = "ResponseContract" }
                };
                var responseContractInfo = new DescribeOptions();

                operationDescriptor.ResponseContract = responseContractInfo.ContractInfo;
                operationDescriptor.ResponseContract.ContractDescriptor = memberDescriptor.DescribeMember(responseContractInfo);

                return operationDescriptor;
            }
        }

        /// <summary>
        /// Reads DataContract XML of a WorkflowArgument array from the text's UTF-8 bytes. Null or
        /// empty text gives an empty array, and the serializer throws on text it can't read.
        /// </summary>
        private static IWorkflowArgument[] DeserializeArguments(string xmlText)
        {
            if (string.IsNullOrEmpty(xmlText))
            {
                return Array.Empty<IWorkflowArgument>();
            }
            using (var stream = new System.IO.MemoryStream())
            {
                var byteArray = System.Text.Encoding.UTF8.GetBytes(xmlText);
                stream.Write(byteArray, 0, byteArray.Length);
                // The stream is rewound after writing so ReadObject starts at the first byte.
                stream.Position = 0;
                var ser = new System.Runtime.Serialization.DataContractSerializer(typeof(WorkflowArgument[]));
                return ((WorkflowArgument[])ser.ReadObject(stream)).Select(e => (IWorkflowArgument)e).ToArray();
            }
        }

        /// <summary>
        /// Empty text gives null. If reading it as DataContract XML throws, the same text is handed
        /// to the converter's bookmark-argument format instead.
        /// </summary>
        private object DeserializeBookmarkArguments(string serializedArguments)
        {
            try
            {
                return string.IsNullOrEmpty(serializedArguments)
                    ? null
                    : DeserializeArguments(serializedArguments);
            }
            catch
            {
                return _argsConverter.DeserializeBookmarkArgument(serializedArguments);
            }
        }
    }
}
