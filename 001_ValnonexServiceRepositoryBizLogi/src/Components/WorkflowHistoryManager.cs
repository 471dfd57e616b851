/*
 * Deletes workflow process instance records that are in the given states and were last updated
 * before a cutoff of some days ago. Records are deleted in passes of up to ten rows. For each
 * deleted record, its instance ID is collected with the state Cleanup. Each deleted record is also
 * counted against its workflow. After the last pass, those counts and workflow IDs are added to
 * the DwpFeatureAdoptionAggregated table. The private CleanUp then hands the collected IDs to the
 * executer from IWorkflowInstanceFactory, but only when something was deleted. The two public
 * entry points differ only in which states they pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Workflows.Contracts.Process;
using Valnonex.Services.Workflow;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using Valnonex.BizLogic.Common.Components;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal class WorkflowHistoryManager
    {
        private static readonly ILog Log = LoggerManager.GetLog();
        /// <summary>
        /// Type id used with ObjectRequest.GetSPSObject to load each fetched row for deletion; it
        /// goes with the "PLSLWorkflowProcessInstanceType" fragment queried below.
        /// </summary>
        private static readonly Guid PlslWorkflowProcessInstanceTypeId = new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71");

        /// <summary>
        /// Feature keys of the DwpFeatureAdoptionAggregated rows that TrackInstances updates; each
        /// count dictionary built in CleanUpWfInstanceCIs is written under one of them.
        /// </summary>
        private const int AiWorkflowInstancesTrackingFeatureId = 9997;
        private const int WsWorkflowInstancesTrackingFeatureId = 9998;
        private const int WdWorkflowInstancesTrackingFeatureId = 9999;

        /// <summary>
        /// Deletes older workflows.
        /// </summary>
        /// <param name="expirationDays">Age in days. Must be bigger than zero.</param>
        public void CleanCompletedSuccessHistory(int expirationDays)
        {
            Log.Info("Start cleaning up completed success workflow history ...");
            // Only the Completed state is passed here.
            this.CleanUp(expirationDays, (int)ProcessTrackingState.Completed);
            Log.Info("End cleaning up completed success workflow history ...");
        }

        /// <summary>
        /// Deletes older failed workflows.
        /// </summary>
        /// <param name="expirationDays">Age in days. Must be bigger than zero.</param>
        public void CleanFailedHistory(int expirationDays)
        {
            Log.Info("Start cleaning up failed workflow history ...");
            // The three states go into one IN condition, so a single query matches all of them.
            this.CleanUp(expirationDays, (int)ProcessTrackingState.Canceled, (int)ProcessTrackingState.Terminated, (int)ProcessTrackingState.Stopped);
            Log.Info("End cleaning up failed workflow history ...");
        }

        /// <summary>
        /// Deletes older workflows
        /// </summary>
        /// <param name="days">Age in days. Must be bigger than zero.</param>
        /// <param name="workflowStatuses">The workflow statuses.</param>
        private void CleanUp(int days, params int[] workflowStatuses)
        {
            // Zero or negative days returns before any query runs, so nothing is deleted and no
            // tracking row is touched.
            if (days <= 0)
            {
                return;
            }

            // This call already deletes the records and updates tracking; the remaining steps only
            // pass the collected list on.
            List<KeyValuePair<Guid, WorkflowProcessTrackingState>> result = this.CleanUpWfInstanceCIs(days, workflowStatuses);
            Log.Info($"Found {result.Count} workflow instances to be cleaned up ...");

            // With nothing deleted, the dependency resolution and the executer call are skipped.
            if (result.Count == 0)
            {
                return;
            }

            IDependencyResolver dependencyResolver = BusinessComponentManager.Instance.GetInstance<IDependencyResolver>();
            IDependencyContainer container = dependencyResolver.Get<IDependencyContainer>();
            // The factory type is registered in the container before it is resolved from the same
            // resolver on the next line.
            container.RegisterSingletonType<IWorkflowInstanceFactory, WorkflowInstanceFactory>(false);
            var wfm = dependencyResolver.Get<IWorkflowInstanceFactory>();
            // Each pair carries the row's InstanceID, not the record ID, with the state Cleanup.
            wfm.GetExecuter().CleanUp(result);
        }

        /// <summary>
        /// Remove workflows
        /// </summary>
        /// <param name="days">The number of days.</param>
        /// <param name="processStatuses">The process statuses.</param>
        /// <returns>
        /// List of ids that were cleaned
        /// </returns>
        public List<KeyValuePair<Guid, WorkflowProcessTrackingState>> CleanUpWfInstanceCIs(int days, int[] processStatuses)
        {
            // Starts true so that the first pass always runs.
            bool rowsFound = true;
            var result = new List<KeyValuePair<Guid, WorkflowProcessTrackingState>>();
            // Counts of deleted instances keyed by workflow object id. An instance goes into wd or
            // ws depending on the WD column, and into ai as well when AI is 1, so one deletion can
            // be counted twice.
            var wdCount= new Dictionary<Guid, int>();
            var wsCount = new Dictionary<Guid, int>();
            var aiCount = new Dictionary<Guid, int>();

            // When DWPWorkflowClassBase has DisplayExpression meta info, WD and AI are computed
            // per row. Otherwise both are the constant 0, so every deletion with a workflow is
            // counted under ws only.
            bool isModernVersion = SPSDataEngineSchemaReader.ClassGetMetaInfo("DWPWorkflowClassBase", "DisplayExpression") != null;
            string selectWorkflowVersionIsModernExpression = isModernVersion ? "RelatedPLSLWorkflowProcessInstanceClassBase.Workflow[case when ModernWorkflowVersion.ID is null then 0 else 1 end]" : "0";
            // AI is 1 when the workflow Xaml is not null and contains the Name of some workflow
            // action's activity component.
            string executeAiEvent = isModernVersion ? "case when Exists(SubQuery(DWPWorkflowActionClassBase as a, 1, base.RelatedPLSLWorkflowProcessInstanceClassBase.Workflow.Xaml is not null and base.RelatedPLSLWorkflowProcessInstanceClassBase.Workflow.Xaml like '%' + a.WorkflowActivity.T(PLSLComponentClassBase).Name + '%')) then 1 else 0 end" : "0";
            
            // Loops until a pass deletes nothing, so each pass re-queries the rows left after
            // the previous deletions.
            while (rowsFound)
            {
                rowsFound = false;
                // The cutoff is recomputed on each pass; for days = 30 it is the current UTC time
                // minus 30 days, written to the second inside the #...# literal.
                var lastUpdate = DateTime.UtcNow;
                var request = new FragmentRequestBase("PLSLWorkflowProcessInstanceType", ColumnSelectOption.FirstLevelPropertiesOnly, "ID, \r\nRelatedPLSLWorkflowProcessInstanceClassBase.InstanceID as InstanceID,\r\n" +
                    "RelatedPLSLWorkflowProcessInstanceClassBase.Workflow.[Expression-ObjectID] as Workflow,\r\n" +
                    $"{selectWorkflowVersionIsModernExpression} as WD,\r\n" +
                    $"{executeAiEvent} as AI")
                {
                    Where = $"{AsqlHelper.BuildInCondition("RelatedPLSLProcessInstanceClassBase.State", processStatuses)} AND RelatedPLSLProcessInstanceClassBase.LastUpdate < #{lastUpdate.AddDays(-days):yyyy-MM-dd HH:mm:ss}#",
                    TopClause = 10,
                };

                request.Load();
                foreach (DataRow r in request.DataSet.Tables[0].Rows)
                {
                    // Only a deleted row keeps the loop going, so a pass of rows that all fail to
                    // delete ends it.
                    Guid id = (Guid)r["ID"];
                    try
                    {
                        ((SPSDataRelationBase)ObjectRequest.GetSPSObject(PlslWorkflowProcessInstanceTypeId, id)).Delete();
                        rowsFound = true;
                        // A deleted row with a null workflow is still added to the result but is
                        // not counted.
                        if (r["Workflow"] != DBNull.Value)
                        {
                            var workflow = (Guid)r["Workflow"];

                            // The as int? cast gives null for DBNull or a non-int value, so such
                            // rows fall through to ws.
                            if ((r["WD"] as int?).GetValueOrDefault() == 1)
                            {
                                CountWorkflow(wdCount, workflow);
                            }
                            else
                            {
                                CountWorkflow(wsCount, workflow);
                            }

                            if ((r["AI"] as int?).GetValueOrDefault() == 1)
                            {
                                CountWorkflow(aiCount, workflow);
                            }
                        }
                        // Only rows whose delete succeeded reach this line.
                        result.Add(new KeyValuePair<Guid, WorkflowProcessTrackingState>((Guid)r["InstanceID"], WorkflowProcessTrackingState.Cleanup));
                    }
                    catch (Exception e)
                    {
                        // The failure is logged at debug level and swallowed; the record stays, so
                        // a later pass can fetch it again.
                        Log.Debug($"Cannot delete PLSLWorkflowProcessInstanceType item ID: {id}.", e);
                    }
                }
            }

            // Tracking runs once per feature after all passes, not once per pass.
            TrackInstances(wdCount, WdWorkflowInstancesTrackingFeatureId);
            TrackInstances(wsCount, WsWorkflowInstancesTrackingFeatureId);
            TrackInstances(aiCount, AiWorkflowInstancesTrackingFeatureId);
            return result;
        }

        /// <summary>
        /// For example, three deleted instances of workflow X leave X mapped to 3.
        /// </summary>
        private static void CountWorkflow(Dictionary<Guid, int> target, Guid workflowId)
        {
            if (target.ContainsKey(workflowId))
            {
                target[workflowId] += 1;
            }
            else
            {
                target[workflowId] = 1;
            }
        }

        private static void TrackInstances(IDictionary<Guid, int> workflows, int featureId)
        {
            if (workflows.Count == 0)
            {
                return;
            }

            // For {A:2, B:3}, 5 is added to Total; IsNull treats a null Total as 0.
            var count = workflows.Values.Sum();
            try
            {
                DirectDbCommand.ExecuteNonQuery($@"update DwpFeatureAdoptionAggregated
   set Total = IsNull(Total, 0) + {count}
 where Feature = {featureId}");

                // The IDs are lowercased so they can be compared with the lowercased stored list.
                var updates = workflows.Keys.Select(w => w.ToString().ToLowerInvariant()).ToArray();
                object existingWorkflows = DirectDbCommand.ExecuteScalar($"select AdditionalArbitraryData from DwpFeatureAdoptionAggregated where Feature = {featureId}");
                string existing = existingWorkflows as string;
                // The stored value is a comma-separated list of IDs; any ID already found in it as
                // a substring is dropped from updates.
                if (existing != null && !string.IsNullOrEmpty(existing))
                {
                    existing = existing.ToLowerInvariant();
                    updates = updates.Where(w => !existing.Contains(w)).ToArray();
                }

                foreach (var workflowId in updates)
                {
                    // Appends the ID after a comma, or as the first entry when the column is null.
                    // The where clause repeats the containment check in SQL.
                    DirectDbCommand.ExecuteNonQuery($@"update DwpFeatureAdoptionAggregated
   set AdditionalArbitraryData = (case when AdditionalArbitraryData is null then '' else AdditionalArbitraryData + ',' end) + '{workflowId}'
 where Feature = {featureId} and (AdditionalArbitraryData is null or AdditionalArbitraryData not like '%{workflowId}%')");
                }
            }
            catch (Exception e)
            {
                // Any exception from the tracking statements is logged as a warning and not
                // rethrown, so the deleted IDs are still returned.
                Log.Warning($"Failed to update {count} cleaned workflow instances tracking for feature {featureId}.", e);
            }
        }
    }
}
