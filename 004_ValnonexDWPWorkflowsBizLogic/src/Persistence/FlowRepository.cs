/*
 * Creates and updates designer flows, their version rows and their translations. Header edits load
 * the record, change it and save it through Records with FlowModifiedBehaviorData attached, while
 * version rows, ReleasedVersion, XamlWorkflow and translation rows are written with SQL. Callers
 * may pass the row ID or the object id; the private helpers resolve the object id that Records
 * needs and the row ID that the SQL writes key on.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Persistence.BehaviourData;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// The designer workflows. Objects are created and changed through the record repository of DWPWorkflowType, so
    /// the flow behaviour runs (licence check, name rules, status changes); the released document is the Document of
    /// the version the ReleasedVersion relation points at (class DWPWorkflowClassVersion).
    /// </summary>
    public class FlowRepository : IFlowRepository
    {
        private const string TypeName = "DWPWorkflowType";
        /// <summary>
        /// Matches either column, so callers can pass whichever id they hold.
        /// </summary>
        private const string ById = "ID = @id OR [Expression-ObjectID] = @id";
        private readonly IDbProvider _dbProvider;
        private readonly IGenericRecordRepositoryProvider _records;

        public FlowRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider records)
        {
            _dbProvider = dbProvider;
            _records = records;
        }

        private IRecordRepository<FlowRecord> Records => _records.GetRepository<FlowRecord>(TypeName);

        /// <summary>
        /// The record is added first because the version row and the ReleasedVersion update use the
        /// fragment row ID, read only after Add. Returns the object id and that row ID.
        /// </summary>
        public (Guid FlowId, Guid FlowFragmentId) CreateFlow(string name, string document, int integrationContext, string description)
        {
            var record = Records.GetNewRecord();
            record.FlowFragment.Name = name;
            record.FlowFragment.Description = description;
            record.FlowFragment.IntegrationContext = integrationContext;
            Records.Add(record);
            var fragmentId = record.FlowFragment.Id;
            var versionId = Guid.NewGuid();
            // The first version gets no major or minor number, unlike those written by
            // ReleaseFlow; its new id serves as both ID and object id.
            _dbProvider.ExecuteQuery("INSERT INTO DWPWorkflowClassVersion (ID, [Expression-ObjectID], Flow, Document) VALUES (@version, @version, @flow, @document)",
                ("@version", versionId), ("@flow", fragmentId), ("@document", document));
            // Points the flow at this version, so GetFlow returns the initial document through
            // ReleasedVersion.Document.
            _dbProvider.ExecuteQuery($"UPDATE {FlowFragment.ClassName} SET ReleasedVersion = @version WHERE ID = @flow", ("@version", versionId), ("@flow", fragmentId));
            return (record.Id, fragmentId);
        }

        /// <summary>
        /// True when any main class row matches the id in either column.
        /// </summary>
        public bool HasFlow(Guid id) => _dbProvider.GetRecordCount(FlowFragment.ClassName, ById, new[] { ("@id", (object)id) }, true) > 0;

        public T GetFlow<T>(Guid id, string columns, Action<DataRow, T> fill) where T : FlowInfo, new()
        {
            // Extra columns are appended after a comma; for example, columns "IntegrationContext"
            // adds that column to the select, so fill can read it from the row.
            var row = _dbProvider.GetUnsecureData(FlowFragment.ClassName,
                    "[Expression-ObjectID] AS ObjectId, Name, Description, Status, ReleasedVersion.Document AS Document" + (string.IsNullOrEmpty(columns) ? "" : ", " + columns),
                    ById, ("@id", id))
                .Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null)
                return null;
            // Id is set to the object id, even when the caller passed the row ID.
            var flow = new T
            {
                Id = row.GetField<Guid>("ObjectId"),
                Name = row.GetField<string>("Name"),
                Description = row.GetField<string>("Description"),
                Status = row.GetField("Status", 0),
                Document = row.GetField<string>("Document")
            };
            // fill runs last, so it can overwrite the standard values; a null fill is skipped.
            fill?.Invoke(row, flow);
            return flow;
        }

        public void UpdateFlowInfo(Guid id, FlowModel flow) => Modify(id, r =>
        {
            r.FlowFragment.Name = flow.Name;
            r.FlowFragment.Description = flow.Description;
        });

        /// <summary>Replaces the flow's translations: attribute translations, then the name's.</summary>
        public void HandleLocalizationsAndTranslations(Guid id, LocalizationDataAttribute[] localizations, LocalizationStringValue[] translations)
        {
            var fragmentId = GetFragmentId(id);
            // Keeps only Name and Description localizations, flattens them to (attribute, LCID,
            // value) triples, appends the name translations after them and groups everything by
            // LCID.
            var byAttribute = (localizations ?? Array.Empty<LocalizationDataAttribute>())
                .Where(l => l.AttributeName == "Name" || l.AttributeName == "Description")
                .SelectMany(l => (l.Translations ?? Array.Empty<LocalizationStringValue>()).Select(t => (l.AttributeName, t.Lcid, t.Value)))
                .Concat((translations ?? Array.Empty<LocalizationStringValue>()).Select(t => (AttributeName: "Name", t.Lcid, t.Value)))
                .GroupBy(t => t.Lcid);
            // Every existing translation row is deleted first, so a language missing from the
            // input loses its row.
            _dbProvider.ExecuteQuery($"DELETE FROM [{FlowFragment.ClassName}-CI] WHERE Owner = @flow", ("@flow", fragmentId));
            foreach (var language in byAttribute)
            {
                // One row per LCID; LastOrDefault lets a later entry win, so a name translation
                // overrides a Name localization, and an attribute missing for that language gives
                // a null value. Example: LCID 7 with localization Name A and Description B plus
                // translation Name C stores Name C and Description B.
                _dbProvider.ExecuteQuery($"INSERT INTO [{FlowFragment.ClassName}-CI] (ID, Owner, LCID, Name, Description) VALUES (@id, @flow, @lcid, @name, @description)",
                    ("@id", Guid.NewGuid()), ("@flow", fragmentId), ("@lcid", language.Key),
                    ("@name", language.LastOrDefault(t => t.AttributeName == "Name").Value),
                    ("@description", language.LastOrDefault(t => t.AttributeName == "Description").Value));
            }
        }

        public void UpdateIntegrationContext(Guid id, int integrationContext) => Modify(id, r => r.FlowFragment.IntegrationContext = integrationContext);

        /// <summary>Stores the released document as a new version and points the flow at it and at its XAML workflow.</summary>
        public void ReleaseFlow(Guid id, FlowXamlInfo flowInfo)
        {
            // Resolved to the row ID because the version's Flow column and the UPDATE both key on
            // it.
            var fragmentId = GetFragmentId(id);
            var versionId = Guid.NewGuid();
            _dbProvider.ExecuteQuery("INSERT INTO DWPWorkflowClassVersion (ID, [Expression-ObjectID], Flow, Document, MajorVersion, MinorVersion) VALUES (@version, @version, @flow, @document, @major, @minor)",
                ("@version", versionId), ("@flow", fragmentId), ("@document", flowInfo.Document), ("@major", flowInfo.MajorVersion), ("@minor", flowInfo.MinorVersion));
            // Released version, XAML component and integration context are set in one SQL
            // statement rather than through Records.
            _dbProvider.ExecuteQuery($"UPDATE {FlowFragment.ClassName} SET ReleasedVersion = @version, XamlWorkflow = @xaml, IntegrationContext = @context WHERE ID = @flow",
                ("@version", versionId), ("@xaml", flowInfo.XamlId), ("@context", flowInfo.IntegrationContext), ("@flow", fragmentId));
        }

        /// <summary>Changes the status through the record, telling the behaviour the status it had.</summary>
        public void SetStatus(Guid id, int status)
        {
            // Throws PandoraException when no record loads for the resolved object id.
            var record = Records.Get(GetObjectId(id)) ?? throw new PandoraException($"Flow {id} was not created yet");
            var data = new FlowModifiedBehaviorData { OldStatus = record.FlowFragment.Status };
            record.FlowFragment.Status = status;
            Records.Modify(ref record, new BehaviorActionContext { Data = data });
        }

        /// <summary>
        /// Loads the record by object id, applies change, then saves it through Records. OldStatus
        /// is read after change; the shown callers never touch Status, so it holds the stored
        /// status.
        /// </summary>
        private void Modify(Guid id, Action<FlowRecord> change)
        {
            var record = Records.Get(GetObjectId(id));
            change(record);
            Records.Modify(ref record, new BehaviorActionContext { Data = new FlowModifiedBehaviorData { OldStatus = record.FlowFragment.Status } });
        }

        /// <summary>
        /// Object id of the first row matching ById; GetFragmentId below does the same for the row
        /// ID.
        /// </summary>
        private Guid GetObjectId(Guid id) => _dbProvider.GetUnsecureData(FlowFragment.ClassName, "[Expression-ObjectID] AS ObjectId", ById, ("@id", id))
            .Rows.Cast<DataRow>().Select(r => r.GetField<Guid>("ObjectId")).FirstOrDefault();

        private Guid GetFragmentId(Guid id) => _dbProvider.GetUnsecureData(FlowFragment.ClassName, "ID", ById, ("@id", id))
            .Rows.Cast<DataRow>().Select(r => r.GetField<Guid>("ID")).FirstOrDefault();
    }
}
