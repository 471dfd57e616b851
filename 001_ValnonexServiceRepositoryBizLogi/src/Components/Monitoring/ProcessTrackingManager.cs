/*
 * Stores and reads the tracking of workflow processes through the data provider. ProcessStart
 * creates the process object; the state and step methods change its rows with SQL updates and
 * inserts; the read methods share one column list over PLSLWorkflowProcessInstanceClassBase joined
 * to PLSLProcessInstanceClassBase. Instance ids are matched through the InstanceID column, so
 * GetProcessByInstanceId, WorkflowProcessEnd and GetInputArguments only find a process after
 * ProcessStart has stored it. States are stored as ints and are translated to the engine's state
 * enum when read for the engine.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using talnerex.SPS.DataLayer;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.Workflows.Contracts.Process;
using IDbProvider = Valnonex.ServiceRepository.Contracts.Components.IDbProvider;

namespace Valnonex.ServiceRepository.BizLogic.Components.Monitoring
{
    /// <summary>
    /// The tracking of workflow processes: one object of PLSLWorkflowProcessInstanceType per process
    /// (its instance and workflow version in PLSLWorkflowProcessInstanceClassBase, its state in
    /// PLSLProcessInstanceClassBase, its steps in PLSLProcessInstanceClassStep). A process id is
    /// the object's id.
    /// </summary>
    public class ProcessTrackingManager : IProcessTrackingManager, IWorkflowProcessTrackingManager
    {
        /// <summary>
        /// Schema names of the process object. ProcessType is resolved to a type id when the object
        /// is created; the class names go into queries and object indexers.
        /// </summary>
        private const string ProcessType = "PLSLWorkflowProcessInstanceType";
        private const string WorkflowProcessClass = "PLSLWorkflowProcessInstanceClassBase";
        private const string ProcessClass = "PLSLProcessInstanceClassBase";
        private const string StepClass = "PLSLProcessInstanceClassStep";

        private readonly IDbProvider _dbProvider;

        public ProcessTrackingManager(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Runs one query over the workflow-process class with a fixed column list, and every
        /// reader maps the rows by these aliases. The where text and named parameters come from the
        /// caller, and an empty where string is passed through unchanged, as FindProcesses does
        /// when no criteria are set.
        /// </summary>
        private DataTable GetProcesses(string where, params (string Name, object Value)[] parameters)
        {
            return _dbProvider.GetData(WorkflowProcessClass,
                "[Expression-ObjectID] AS ProcessId, InstanceID AS InstanceId, Workflow AS WorkflowVersionId, Workflow.[Expression-ObjectID] AS WorkflowId, " +
                "T(PLSLProcessInstanceClassBase).State AS State, T(PLSLProcessInstanceClassBase).StateReason AS StateReason, T(PLSLProcessInstanceClassBase).Start AS Start, " +
                "T(PLSLProcessInstanceClassBase).[End] AS [End], T(PLSLProcessInstanceClassBase).InputArguments AS InputArguments, T(PLSLProcessInstanceClassBase).MetaInfo AS MetaInfo, " +
                "T(PLSLProcessInstanceClassBase).BookmarkName AS BookmarkName, T(PLSLProcessInstanceClassBase).BookmarkInputArguments AS BookmarkInputArguments, " +
                "T(PLSLProcessInstanceClassBase).HasPersistencePoint AS HasPersistencePoint, T(PLSLProcessInstanceClassBase).ParentProcess AS ParentProcess, WorkflowName AS WorkflowName",
                where, parameters);
        }

        /// <summary>
        /// Reads a column as T and maps DBNull to default(T). So a missing date reads as
        /// DateTime.MinValue, a missing id as Guid.Empty and a missing state as 0. Other values go
        /// through the platform's row type converter.
        /// </summary>
        private static T Field<T>(DataRow row, string column)
            => row[column] == DBNull.Value ? default(T) : (T)Valnonex.Common.DomainModel.Adapter.FromDataRowTypeConverter.ConvertValue(row[column], typeof(T));

        /// <summary>The engine's view of a tracked state.</summary>
        private static WorkflowProcessTrackingState ToEngineState(ProcessTrackingState state)
        {
            // Completed and Closed both map to the engine's Completed, and Stopped maps to
            // Aborted. Any state not listed reads as Running, including Started and a 0 from a
            // null column.
            switch (state)
            {
                case ProcessTrackingState.Completed:
                case ProcessTrackingState.Closed: return WorkflowProcessTrackingState.Completed;
                case ProcessTrackingState.Canceled: return WorkflowProcessTrackingState.Canceled;
                case ProcessTrackingState.Terminated: return WorkflowProcessTrackingState.Terminated;
                case ProcessTrackingState.Stopped: return WorkflowProcessTrackingState.Aborted;
                case ProcessTrackingState.Suspended: return WorkflowProcessTrackingState.Suspended;
                default: return WorkflowProcessTrackingState.Running;
            }
        }

        /// <summary>
        /// Updates one process row. State and LastUpdate are always set. End is set only when end
        /// is true, because the CASE keeps the old value otherwise. Details and StateReason change
        /// only when given, because COALESCE keeps the stored value for a null parameter. Example:
        /// ProcessResume passes end false with no details or reason, so only State and LastUpdate
        /// change.
        /// </summary>
        private void SetState(Guid processId, ProcessTrackingState state, DateTime eventTime, bool end, string details = null, WorkflowProcessTrackingStateReason? reason = null)
        {
            _dbProvider.ExecuteQuery("UPDATE PLSLProcessInstanceClassBase SET State = @State, LastUpdate = @Time, [End] = CASE WHEN @End = 1 THEN @Time ELSE [End] END, " +
                                     "Details = COALESCE(@Details, Details), StateReason = COALESCE(@Reason, StateReason) WHERE [Expression-ObjectID] = @ProcessId",
                ("@State", (int)state), ("@Time", eventTime), ("@End", end ? 1 : 0), ("@Details", (object)details ?? DBNull.Value),
                ("@Reason", reason.HasValue ? (object)(int)reason.Value : DBNull.Value), ("@ProcessId", processId));
        }

        public void ProcessStart(ProcessStartRecord record)
        {
            // An empty record ProcessId gets a fresh id. The object id becomes the process id that
            // every other method uses.
            var process = ObjectRequest.CreateObject(SPSDataEngineSchemaReader.TypeGetIDFromName(ProcessType), record.ProcessId == Guid.Empty ? Guid.NewGuid() : record.ProcessId);
            process[WorkflowProcessClass]["InstanceID"] = record.WorkflowInstanceId;
            process[WorkflowProcessClass]["Workflow"] = record.WorkflowVersionId;
            process[ProcessClass]["State"] = (int)ProcessTrackingState.Started;
            process[ProcessClass]["Start"] = record.EventTime;
            process[ProcessClass]["LastUpdate"] = record.EventTime;
            // Null arguments and an empty parent id are stored as DBNull, so they read back as
            // null and Guid.Empty.
            process[ProcessClass]["InputArguments"] = (object)record.InputArguments ?? DBNull.Value;
            process[ProcessClass]["ParentProcess"] = record.ParentProcessId == Guid.Empty ? (object)DBNull.Value : record.ParentProcessId;
            // Nothing is stored before Update persists the new object.
            process.Update();
        }

        /// <summary>
        /// Returns the process id of the instance. When no process has that instance id, it returns
        /// Guid.Empty and writes nothing.
        /// </summary>
        public Guid WorkflowProcessEnd(Guid workflowInstanceId, ProcessEndRecord record)
        {
            Guid processId = GetProcessByInstanceId(workflowInstanceId);
            if (processId != Guid.Empty)
            {
                SetState(processId, record.State, record.EventTime, true, record.Details);
            }
            return processId;
        }

        public WfProcessStateInfo[] GetProcessesStateInfo(Guid[] processIds)
        {
            // Null or empty input returns an empty array without querying.
            if (processIds == null || processIds.Length == 0) return new WfProcessStateInfo[0];
            // Ids with no stored process are left out, so the result can be shorter than
            // processIds and follows the row order of the query. HasPersistencePoint is true only
            // for a stored 1.
            return GetProcesses(AsqlHelper.BuildInCondition("[Expression-ObjectID]", processIds)).Rows.Cast<DataRow>()
                .Select(row => new WfProcessStateInfo
                {
                    ProcessId = Field<Guid>(row, "ProcessId"),
                    InstanceId = Field<Guid>(row, "InstanceId"),
                    WorkflowId = Field<Guid>(row, "WorkflowId"),
                    WorkflowVersionId = Field<Guid>(row, "WorkflowVersionId"),
                    State = ToEngineState((ProcessTrackingState)Field<int>(row, "State")),
                    StateReason = (WorkflowProcessTrackingStateReason)Field<int>(row, "StateReason"),
                    InputArguments = Field<string>(row, "InputArguments"),
                    BookmarkName = Field<string>(row, "BookmarkName"),
                    BookmarkInputArguments = Field<string>(row, "BookmarkInputArguments"),
                    HasPersistencePoint = Field<int>(row, "HasPersistencePoint") == 1,
                    MetaInfo = Field<string>(row, "MetaInfo")
                }).ToArray();
        }

        /// <summary>
        /// Takes the first row when several processes share an instance id, and returns Guid.Empty
        /// when there is none.
        /// </summary>
        public Guid GetProcessByInstanceId(Guid instanceId)
        {
            var rows = GetProcesses("InstanceID = @InstanceId", ("@InstanceId", instanceId)).Rows;
            return rows.Count == 0 ? Guid.Empty : Field<Guid>(rows[0], "ProcessId");
        }

        /// <summary>The input arguments stored for an instance (DataContract XML of WorkflowArgument[]); none: empty.</summary>
        public WorkflowArgument[] GetInputArguments(Guid instanceId)
        {
            // An unknown instance and stored arguments that are null or empty both give an empty
            // array.
            var rows = GetProcesses("InstanceID = @InstanceId", ("@InstanceId", instanceId)).Rows;
            string xml = rows.Count == 0 ? null : Field<string>(rows[0], "InputArguments");
            if (string.IsNullOrEmpty(xml)) return new WorkflowArgument[0];
            // The stored text is turned into UTF-8 bytes and read by a DataContractSerializer for
            // WorkflowArgument[]. Text that is not such XML makes ReadObject throw.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                return (WorkflowArgument[])new DataContractSerializer(typeof(WorkflowArgument[])).ReadObject(stream);
        }

        /// <summary>
        /// Compare-then-set: the state changes only when the process exists and its current state
        /// equals initialState; otherwise the call does nothing. The read and the update are
        /// separate queries.
        /// </summary>
        public void UpdateProcessState(Guid processId, ProcessTrackingState targetState, string details, DateTime eventTime, bool processEnd, ProcessTrackingState initialState, WorkflowProcessTrackingStateReason reason)
        {
            var info = GetProcessInfo(processId);
            if (info != null && info.State == initialState)
            {
                SetState(processId, targetState, eventTime, processEnd, details, reason);
            }
        }

        /// <summary>
        /// Returns null for an unknown id. Steps come from a second query and are ordered by start
        /// time. The End of the process and the End of a step read as DateTime.MinValue while still
        /// unset.
        /// </summary>
        public ProcessTrackingInfo GetProcessInfo(Guid processId)
        {
            var rows = GetProcesses("[Expression-ObjectID] = @ProcessId", ("@ProcessId", processId)).Rows;
            if (rows.Count == 0) return null;
            DataRow row = rows[0];
            var steps = _dbProvider.GetData(StepClass, "ID AS Id, Name AS Name, Summary AS Summary, WorkflowStep AS VisualStep, Start AS Start, [End] AS [End]",
                "[Expression-ObjectID] = @ProcessId", ("@ProcessId", processId));
            return new ProcessTrackingInfo
            {
                ProcessId = processId,
                WorkflowId = Field<Guid>(row, "WorkflowId"),
                WorkflowVersionId = Field<Guid>(row, "WorkflowVersionId"),
                State = (ProcessTrackingState)Field<int>(row, "State"),
                Start = Field<DateTime>(row, "Start"),
                End = Field<DateTime>(row, "End"),
                ProgressSteps = steps.Rows.Cast<DataRow>().OrderBy(s => Field<DateTime>(s, "Start")).Select(s => new ProcessStepRecord
                {
                    Id = Field<Guid>(s, "Id"),
                    Name = Field<string>(s, "Name"),
                    Summary = Field<string>(s, "Summary"),
                    VisualStep = Field<Guid>(s, "VisualStep"),
                    Start = Field<DateTime>(s, "Start"),
                    End = Field<DateTime>(s, "End")
                }).ToArray()
            };
        }

        /// <summary>
        /// Maps the stored type id to CI and the int Type to the relation enum. ObjectInfo is left
        /// unset.
        /// </summary>
        public ProcessRelatedObject[] GetProcessRelatedObjects(Guid processId)
        {
            return _dbProvider.GetData("PLSLProcessInstanceClassRelatedObject", "ObjectID AS ObjectId, TypeID AS TypeId, Type AS Type", "[Expression-ObjectID] = @ProcessId", ("@ProcessId", processId))
                .Rows.Cast<DataRow>()
                .Select(row => new ProcessRelatedObject { ID = Field<Guid>(row, "ObjectId"), CI = Field<Guid>(row, "TypeId"), RelationType = (Valnonex.Contracts.ServiceManagement.ProcessObjectRelationType)Field<int>(row, "Type") })
                .ToArray();
        }

        /// <summary>
        /// Joins the optional filters with AND: the workflow id when it is not empty, the states as
        /// an IN list, and an inclusive Start range from From and To. Example: with WorkflowId and
        /// From set, the where text tests the workflow and start at or after From with two
        /// parameters. With no criteria it is empty.
        /// </summary>
        public ProcessBasicInfo[] FindProcesses(ProcessTrackingSearchCreteria criteria)
        {
            var where = new List<string>();
            var parameters = new List<(string Name, object Value)>();
            if (criteria.WorkflowId != Guid.Empty)
            {
                where.Add("Workflow.[Expression-ObjectID] = @WorkflowId");
                parameters.Add(("@WorkflowId", criteria.WorkflowId));
            }
            // States are written as ints into the condition text instead of being passed as
            // parameters.
            if (criteria.States != null && criteria.States.Length > 0) where.Add(AsqlHelper.BuildInCondition("T(PLSLProcessInstanceClassBase).State", criteria.States.Select(s => (int)s)));
            if (criteria.From.HasValue)
            {
                where.Add("T(PLSLProcessInstanceClassBase).Start >= @From");
                parameters.Add(("@From", criteria.From.Value));
            }
            if (criteria.To.HasValue)
            {
                where.Add("T(PLSLProcessInstanceClassBase).Start <= @To");
                parameters.Add(("@To", criteria.To.Value));
            }
            return GetProcesses(string.Join(" AND ", where), parameters.ToArray()).Rows.Cast<DataRow>()
                .Select(row => new ProcessBasicInfo
                {
                    ProcessId = Field<Guid>(row, "ProcessId"),
                    WorkflowId = Field<Guid>(row, "WorkflowId"),
                    Name = Field<string>(row, "WorkflowName"),
                    State = (ProcessTrackingState)Field<int>(row, "State"),
                    Start = Field<DateTime>(row, "Start"),
                    End = Field<DateTime>(row, "End")
                }).ToArray();
        }

        /// <summary>
        /// Sets End to the event time and keeps the stored details when none are given.
        /// </summary>
        public void ProcessEnd(ProcessEndRecord record) => SetState(record.ProcessId, record.State, record.EventTime, true, record.Details);

        /// <summary>
        /// Puts the state back to Started without touching End.
        /// </summary>
        public void ProcessResume(ProcessResumeRecord record) => SetState(record.ProcessId, ProcessTrackingState.Started, record.EventTime, false);

        /// <summary>
        /// The suspend reason is stored in Details; StateReason stays as it was.
        /// </summary>
        public void ProcessSuspend(ProcessSuspendRecord record) => SetState(record.ProcessId, ProcessTrackingState.Suspended, record.EventTime, false, record.Reason);

        public void ProcessStepStart(ProcessStepStartRecord record)
        {
            // Closes every step of the process whose End is still null, using the new step's start
            // time, and only then inserts the new step. Inserting first would let this update
            // close the new step as well.
            _dbProvider.ExecuteQuery("UPDATE PLSLProcessInstanceClassStep SET [End] = @Time WHERE [Expression-ObjectID] = @ProcessId AND [End] IS NULL", ("@Time", record.EventTime), ("@ProcessId", record.ProcessId));
            // Each step gets a new id. An empty visual step, a null name or a null summary is
            // stored as DBNull.
            _dbProvider.ExecuteQuery("INSERT INTO PLSLProcessInstanceClassStep (ID, [Expression-ObjectID], WorkflowStep, Name, Summary, Start) VALUES (@Id, @ProcessId, @Step, @Name, @Summary, @Time)",
                ("@Time", record.EventTime), ("@ProcessId", record.ProcessId), ("@Id", Guid.NewGuid()),
                ("@Step", record.VisualStep == Guid.Empty ? (object)DBNull.Value : record.VisualStep), ("@Name", (object)record.Name ?? DBNull.Value), ("@Summary", (object)record.Summary ?? DBNull.Value));
        }

        /// <summary>
        /// Returns null for an unknown id. Builds the tree recursively, with one query for the
        /// process and one for its children at every node.
        /// </summary>
        public ProcessHierarchyInfo GetProcessHierarchy(Guid processId)
        {
            var rows = GetProcesses("[Expression-ObjectID] = @ProcessId", ("@ProcessId", processId)).Rows;
            if (rows.Count == 0) return null;
            // Children are matched through ParentProcess, which ProcessStart fills from the
            // record's ParentProcessId, and each child is expanded by its own call.
            var children = GetProcesses("T(PLSLProcessInstanceClassBase).ParentProcess = @ProcessId", ("@ProcessId", processId)).Rows.Cast<DataRow>()
                .Select(child => GetProcessHierarchy(Field<Guid>(child, "ProcessId"))).ToArray();
            return new ProcessHierarchyInfo
            {
                ProcessId = processId,
                WorkflowInstanceId = Field<Guid>(rows[0], "InstanceId"),
                State = ToEngineState((ProcessTrackingState)Field<int>(rows[0], "State")),
                ChildProcesses = children
            };
        }
    }
}
