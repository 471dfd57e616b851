/*
 * Adds workflow instance handling to a schema type delete operation. BeforeDelete picks out the
 * workflow instance ids among the objects being deleted and walks each one's process hierarchy.
 * For each hierarchy it records the root's workflow instance id and state in a shared list.
 * AfterDelete passes that list to the workflow executer's CleanUp and empties it, so the two must
 * run in that order within one operation. GetMessage warns when an instance being deleted is still
 * started or suspended, and the related object mappers name the parent and child process
 * relations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.Workflows.Contracts.Process;
using talnerex.SPS.DataLayer;
using Valnonex.Resources;

namespace Valnonex.ServiceRepository.BizLogic.Delete
{
    /// <summary>
    /// Behavior for deleting workflow instances
    /// </summary>
    public class DeleteWorkflowInstanceBehavior : SchemaTypeDeleteBehavior
    {
        #region fields

        private readonly ServiceRepository.Contracts.Workflows.IWorkflowInstanceFactory _workflowFactory;
        private readonly ServiceRepository.Contracts.ServiceContracts.IProcessTrackingService _processTrackingService;

        /// <summary>
        /// Pairs of workflow instance id and tracked state, filled by BeforeDelete and drained by
        /// AfterDelete; every access is under a lock on the list itself.
        /// </summary>
        private readonly List<KeyValuePair<Guid, WorkflowProcessTrackingState>> _deletedInstances = new List<KeyValuePair<Guid, WorkflowProcessTrackingState>>();

        #endregion

        #region helper properties

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        private ILog Log
        {
            // Calls GetLog on every access, so an override of GetLog decides the logger.
            get { return GetLog(); }
        }

        /// <summary>
        /// Resolved once per type from the schema name and used to pick workflow instances out of
        /// the deleted objects.
        /// </summary>
        private static readonly Guid WfInstanceTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName("PLSLWorkflowProcessInstanceType");

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteWorkflowInstanceBehavior"/> class.
        /// </summary>
        /// <param name="workflowFactory">The workflow factory.</param>
        /// <param name="processTrackingService">The process tracking service.</param>
        public DeleteWorkflowInstanceBehavior(ServiceRepository.Contracts.Workflows.IWorkflowInstanceFactory workflowFactory,
                                              ServiceRepository.Contracts.ServiceContracts.IProcessTrackingService processTrackingService)
        {
            _workflowFactory = workflowFactory;
            _processTrackingService = processTrackingService;
        }

        /// <summary>
        /// Gets the related object mappers.
        /// </summary>
        /// <returns></returns>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            // Declares the parent process and child process relations of process instances as
            // related objects of the deleted ones.
            return new[] { new DeleteObjectRelatedObjectsMapper { RelationExpression = "T(PLSLProcessInstanceClassBase).ParentProcess" }, new DeleteObjectRelatedObjectsMapper { RelationExpression = "T(PLSLProcessInstanceClassBase).ChildProcesses" } };
        }

        /// <summary>
        /// Called before deleting objects.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            //workflow instances
            var wfInstances =
                executionContext.DeleteObjects.Where(a => a.TypeId == WfInstanceTypeId).Select(a => a.Id).ToList();

            if (wfInstances.Count == 0) return;

            // Each pass takes the first pending id, gathers its hierarchy root and all
            // descendants, and drops those from the pending list, so the ids in one tree are
            // handled once. For example, with pending A and C, where A sits under root R beside B,
            // the pass drops A, records R, and the next pass handles C.
            while (wfInstances.Count > 0)
            {
                var rootProcessInfo = GetProcessHierarchyInfo(wfInstances[0]);
                if (rootProcessInfo != null)
                {
                    var relatedInstancesIds = new List<Guid> { rootProcessInfo.ProcessId };
                    CollectChildIds(rootProcessInfo.ChildProcesses, relatedInstancesIds);

                    // If the tree holds none of the pending ids, nothing is removed and the whole
                    // scan stops, since the same first id would otherwise be looked up forever.
                    // The root is still recorded before that check.
                    var removeCount = wfInstances.Count;
                    foreach (var item in relatedInstancesIds)
                    {
                        wfInstances.Remove(item);
                    }

                    lock (_deletedInstances)
                    {
                        _deletedInstances.Add(new KeyValuePair<Guid, WorkflowProcessTrackingState>(
                                                  rootProcessInfo.WorkflowInstanceId, rootProcessInfo.State));
                    }

                    if (removeCount == wfInstances.Count) return;
                }
                else
                {
                    // An id without a hierarchy, including when no tracking service was given, is
                    // skipped and the scan goes on with the remaining ids.
                    wfInstances.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Called after deleting objects.
        /// </summary>
        /// <param name="executionContext">The execution context.</param>
        public override void AfterDelete(DeleteObjectsOperationExecutionContext executionContext)
        {
            // CleanUp runs only when BeforeDelete recorded something, and the list is cleared
            // afterwards so a later operation starts empty.
            lock (_deletedInstances)
            {
                if (_deletedInstances.Any())
                {
                    _workflowFactory.GetExecuter().CleanUp(_deletedInstances);
                    _deletedInstances.Clear();
                }
            }
        }

        /// <summary>
        /// Gets the delete object's custom message.
        /// </summary>
        /// <param name="deletedObjects">The deleted objects.</param>
        /// <returns>
        /// Message string or null.
        /// </returns>
        public override string GetMessage(ICollection<DeleteObjectInfo> deletedObjects)
        {
            if (deletedObjects == null)
                return null;

            // Only workflow instance ids are checked. TopClause 1 limits the query to one row
            // because only the existence of a started or suspended instance matters.
            var instances = deletedObjects.Where(a => a.TypeId == WfInstanceTypeId).Select(a => a.Id).ToArray();

            if (instances.Length != 0)
            {
                var frq = new FragmentRequestBase("PLSLProcessInstanceClassBase", ColumnSelectOption.Id, "ID")
                {
                    Where = string.Format("{0} AND State in ({1}, {2})", AsqlHelper.BuildInCondition("[Expression-ObjectID]", instances), (int)ProcessTrackingState.Started, (int)ProcessTrackingState.Suspended),
                    TopClause = 1
                };
                frq.Load();
                if (frq.DataSet.Tables[0].Rows.Count>0)
                {
                    return GRM.GetString(typeof(DeleteWorkflowInstanceBehavior), "InstancesTermination");
                }
            }

            // Without such an instance, the base behavior supplies the message.
            return base.GetMessage(deletedObjects);
        }
        #region helper methods

        /// <summary>
        /// Depth first, parent before children: for children A, which has child A1, and B, ids
        /// grows by A, A1, B. A null list adds nothing.
        /// </summary>
        private void CollectChildIds(ProcessHierarchyInfo[] list, List<Guid> ids)
        {
            if (list == null) return;

            foreach (var item in list)
            {
                ids.Add(item.ProcessId);

                if(item.ChildProcesses!=null && item.ChildProcesses.Length!=0)
                {
                    CollectChildIds(item.ChildProcesses, ids);
                }
            }
        }

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <returns></returns>
        protected virtual ILog GetLog()
        {
            return LoggerManager.GetLog();
        }

        /// <summary>
        /// Gets the <see cref="ProcessHierarchyInfo"/> for instance with specified id.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns><see cref="ProcessHierarchyInfo"/> instance.</returns>
        protected virtual ProcessHierarchyInfo GetProcessHierarchyInfo(Guid processId)
        {
            return _processTrackingService?.GetProcessHierarchy(processId);
        }

        #endregion
    }

}
