/*
 * Builds a WorkflowSnapshotInfo for a workflow instance given as a string id. The id is parsed to
 * a Guid, the component and version ids are read from the workflow instance table through the
 * IDbProvider, and, if a worker monitoring connection string is configured, the instance's
 * monitoring events are loaded through an IWorkflowMonitoringPersistence obtained from the
 * dependency resolver. Those events are then mapped into WorkflowInstanceEvent and VariableInfo
 * contracts.
 */
namespace Valnonex.ServiceRepository.BizLogic.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Valnonex.Common;
    using Valnonex.Common.Configuration;
    using Valnonex.Hosting.Contracts;
    using Valnonex.ServiceRepository.Contracts.Components;
    using Valnonex.ServiceRepository.Contracts.DataContracts;
    using Valnonex.ServiceRepository.Contracts.ServiceContracts;
    using Valnonex.Workflows.Contracts.Monitoring;

    public class WorkflowSnapshotService : IWorkflowSnapshot
    {
        #region Private Fields

        /// <summary>
        /// Used only for the single lookup of component and version ids.
        /// </summary>
        private readonly IDbProvider _dbProvider;

        /// <summary>
        /// Static, so each constructor call overwrites it for all instances, and GetWorkerEvents
        /// uses the resolver from the most recently constructed service.
        /// </summary>
        private static IDependencyResolver _resolver;
        private readonly ILog _log = LoggerManager.GetLog();

        #endregion Private Fields

        #region Constructors

        public WorkflowSnapshotService(IDbProvider dbProvider, IDependencyContainer container, IDependencyResolver resolver)
        {
            this._dbProvider = dbProvider;
            _resolver = resolver;
        }

        #endregion Constructors

        #region Public Methods and Operators

        public WorkflowSnapshotInfo GetSnapshot(string wfInstanceId)
        {
            return this.GetWorkflowInstanceEvents(wfInstanceId);
        }

        #endregion Public Methods and Operators



        #region Private Methods


        private WorkflowSnapshotInfo GetWorkflowInstanceEvents(string wfInstanceId)
        {   
            // An id that cannot be parsed becomes Guid.Empty. The lookup below still runs with
            // that value, but the event loading at the check further down is skipped.
            var instanceId = ConvertHelper.ParseGuid(wfInstanceId, Guid.Empty);
            // The query returns two aliased columns, ComponentID and VersionID, filtered on the
            // instance id, which is written into the where clause as a formatted string.
            var workflowInfo = this._dbProvider.GetData("PLSLWorkflowProcessInstanceClassBase", "Workflow.[Expression-ObjectID] as ComponentID, Workflow.Id AS VersionID", string.Format("[InstanceID] = '{0}'", instanceId));
            // Only the first row is read; if the instance has no row, the component and version
            // ids stay empty.
            var hasRow = workflowInfo.Rows.Count > 0;
            var snapshot = new WorkflowSnapshotInfo
            {
                InstanceId = instanceId,
                ComponentId = hasRow ? ConvertHelper.ParseGuid(workflowInfo.Rows[0]["ComponentID"], Guid.Empty) : Guid.Empty,
                VersionId = hasRow ? ConvertHelper.ParseGuid(workflowInfo.Rows[0]["VersionID"], Guid.Empty) : Guid.Empty
            };

            // If this configuration key yields null or an empty string, event loading is skipped.
            var workerConnectionString = talnerex.SPS.Config.Provider.Instance["Valnonex.ServiceLayer-workerMonitoringConnectionString"];
            // Both conditions must hold. Otherwise this method never assigns Events, and the
            // snapshot carries only the ids.
            if (instanceId != Guid.Empty && !string.IsNullOrEmpty(workerConnectionString))
            {
                snapshot.Events = this.GetWorkerEvents(instanceId, workerConnectionString).ToArray();
            }
            

            return snapshot;
        }

        /// <summary>
        /// The get worker events.
        /// </summary>
        /// <param name="instanceId">
        /// The instance id.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <returns>
        /// The list of workflow instance events.
        /// </returns>
        public IList<WorkflowInstanceEvent> GetWorkerEvents(Guid instanceId, string connectionString)
        {
            // A persistence object is resolved and initialised on every call. It connects as
            // SqlServer with the given connection string, and the second Init argument is passed
            // as null.
            var persistence = _resolver.Get<IWorkflowMonitoringPersistence>();
            persistence.Init(new ConnectionConfig
            {
                ConnectionString = connectionString,
                ConnectionType = ConnectionType.SqlServer
            }, null);
            // ToList runs the query and the mapping immediately, so every event is read before the
            // method returns.
            return (from e in persistence.GetEvents(instanceId)
                    select new WorkflowInstanceEvent
                    {
                        // RecordNumber is narrowed with an explicit int cast. EventTypeId keeps
                        // the enum's numeric value and EventType its name. FaultMessage prefers
                        // Exception and falls back to Fault, so Exception "" with Fault "x" gives
                        // "x". When Variables is null it maps to an empty array, and a null
                        // variable Value stays null.
                        RecordNumber = (int)e.RecordNumber,
                        TimeCreated = e.TimeCreated,
                        State = e.State.ToString(),
                        ActivityId = e.ActivityId,
                        ActivityName = e.ActivityName,
                        EventTypeId = (int)e.EventType,
                        EventType = e.EventType.ToString(),
                        FaultSourceId = e.FaultSrcId,
                        FaultMessage = !string.IsNullOrEmpty(e.Exception) ? e.Exception : e.Fault,
                        Variables = e.Variables != null ? e.Variables.Select(v => new VariableInfo
                        {
                            Name = v.Name,
                            Type = v.Type,
                            Value = v.Value?.ToString(),
                            VariableType = v.VariableType
                        }).ToArray() 
                        : Array.Empty<VariableInfo>()
                    }).ToList();
        }
        #endregion Private Methods
    }
}
