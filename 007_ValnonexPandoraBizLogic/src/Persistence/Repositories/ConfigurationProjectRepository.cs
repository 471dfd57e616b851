/*
 * Loads and saves configuration projects and their recorded changes. GetProject builds a project
 * from its row, its generic record, its non-deleted files and its change rows, which the change
 * fabric turns into typed changes. GetActiveProject finds the project through the user's
 * ActiveConfigurationProject. SaveChanges writes the project's changes to the database, while
 * SyncProjectChangesWithProjectRecord copies them into the record's in-memory change table; both
 * take their values from ChangeValues and write only columns the target table has. Other helpers
 * store conflict resolutions as JSON and trace templates back to their layout widget.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities;
using Valnonex.Persistence.Contracts;
using Project = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Projects of type PDRConfigurationProjectType: the project row of PDRConfigurationProjectClassBase, its
    /// changes in PDRConfigurationProjectClassChange (typed by the change fabric) and the user's recording
    /// project in SPSUserClassBase.ActiveConfigurationProject (the project's fragment ID) of the user's fragment (the profile's UserId).
    /// </summary>
    public class ConfigurationProjectRepository : RepositoryBase, IConfigurationProjectRepository
    {
        private const string ProjectClass = "PDRConfigurationProjectClassBase";
        private const string ChangeClass = "PDRConfigurationProjectClassChange";
        private readonly IConfigurationProjectChangeFabric _changeFabric;
        /// <summary>
        /// Supplies the generic record repository that GetProject uses to load the project's
        /// record.
        /// </summary>
        private readonly IGenericRecordRepositoryProvider _records;

        public ConfigurationProjectRepository(IDbProvider dbProvider, IConfigurationProjectChangeFabric changeFabric, IGenericRecordRepositoryProvider records) : base(dbProvider)
        {
            _changeFabric = changeFabric;
            _records = records;
        }

        public Project GetProject(Guid projectObjectId)
        {
            // With no project row the method returns null before any record, file or change query
            // runs.
            var row = Sql($"SELECT * FROM {ProjectClass} WHERE [Expression-ObjectID] = @id", ("@id", projectObjectId)).Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null) return null;
            // Value reads a column only if the table has it, so an absent column gives a default
            // value instead of an error. COALESCE makes a NULL IsDeleted count as not deleted.
            var project = new Project(projectObjectId, _records.GetRepository<ConfigurationProjectRecord>("PDRConfigurationProjectType").Get(projectObjectId))
            {
                Name = Value<string>(row, "Name"),
                TechnicalName = Value<string>(row, "TechnicalName"),
                Description = Value<string>(row, "Description"),
                CreatedDate = Value<DateTime?>(row, "CreatedDate"),
                LastUpdate = Value<DateTime>(row, "LastUpdateDate"),
                MajorCurrentVersion = Value<int?>(row, "MajorCurrentVersion"),
                MinorCurrentVersion = Value<int?>(row, "MinorCurrentVersion"),
                MajorReleaseVersion = Value<int?>(row, "MajorReleaseVersion"),
                MinorReleaseVersion = Value<int?>(row, "MinorReleaseVersion"),
                UUXWorkspaces = Value<string>(row, "UUXWorkspaces"),
                Files = Sql("SELECT FileFolder, FilePath FROM PDRConfigurationProjectClassFile WHERE [Expression-ObjectID] = @id AND COALESCE(IsDeleted, 0) = 0", ("@id", projectObjectId))
                    .Rows.Cast<DataRow>().Select(r => new ConfigurationProjectFile { FileFolder = Value<int>(r, "FileFolder"), FilePath = Value<string>(r, "FilePath") }).ToArray()
            };
            // Changes come sorted by SchemaScriptBuild, then Date, and the project's list keeps
            // that order. Each row is bound to a new fragment for the fabric, and a null result
            // from CreateChange is skipped.
            foreach (DataRow changeRow in Sql($"SELECT * FROM {ChangeClass} WHERE [Expression-ObjectID] = @id ORDER BY SchemaScriptBuild, Date", ("@id", projectObjectId)).Rows)
            {
                var fragment = new ConfigurationProjectChangeFragment();
                fragment.BindRow(changeRow);
                var change = _changeFabric.CreateChange(fragment);
                if (change != null) project.Changes.Add(change);
            }
            return project;
        }

        /// <summary>
        /// Uses the same lookup as GetActiveProject but does not load the project.
        /// </summary>
        public bool UserHasActiveProject(Guid userId) => GetActiveProjectId(userId) != Guid.Empty;

        public Project GetActiveProject(Guid userId)
        {
            var projectId = GetActiveProjectId(userId);
            return projectId == Guid.Empty ? null : GetProject(projectId);
        }

        /// <summary>The object ID of the project the user's ActiveConfigurationProject points at (empty when none).</summary>
        private Guid GetActiveProjectId(Guid userId)
        {
            // ActiveConfigurationProject holds the project row's ID, not its object ID, so the
            // join to the project table translates one into the other. A user without a matching
            // project yields no row.
            var value = Sql($"SELECT p.[Expression-ObjectID] FROM SPSUserClassBase u JOIN {ProjectClass} p ON p.ID = u.ActiveConfigurationProject WHERE u.ID = @user", ("@user", userId))
                .Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault();
            return Stubs.Data.ValueConvert.To<Guid>(value);
        }

        public void SaveChanges(Project project, Guid userId)
        {
            // These are the change IDs already stored for this project; IDs still in the set after
            // the loop belong to changes the project no longer has.
            var stored = new HashSet<Guid>(Sql($"SELECT ID FROM {ChangeClass} WHERE [Expression-ObjectID] = @id", ("@id", project.ObjectId)).Rows.Cast<DataRow>().Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0])));
            // These are the change table's actual columns. Values for columns the table lacks are
            // dropped, so a schema that lacks some of them still saves.
            var columns = Stubs.Data.SqlDb.Columns(ChangeClass);
            foreach (var change in project.Changes)
            {
                // A change without an ID gets one here, so the insert has a key and the change
                // object keeps that ID afterwards.
                if (change.Id == Guid.Empty) change.SetNewID(Guid.NewGuid());
                var values = ChangeValues(change, userId).Where(v => columns.Contains(v.Name)).ToList();
                // Remove both tests for the ID and takes it out of the set: true means the row
                // exists and is updated, false means it is inserted. Parameters are named after
                // their columns, for example ObjectName becomes @ObjectName, plus @ChangeID and,
                // for inserts, @ProjectID.
                if (stored.Remove(change.Id))
                    Sql($"UPDATE {ChangeClass} SET {string.Join(", ", values.Select(v => $"[{v.Name}] = @{v.Name}"))} WHERE ID = @ChangeID", values.Append(("ChangeID", change.Id)).Select(v => ("@" + v.Name, v.Value)).ToArray());
                else
                    Sql($"INSERT INTO {ChangeClass} (ID, [Expression-ObjectID], {string.Join(", ", values.Select(v => $"[{v.Name}]"))}) VALUES (@ChangeID, @ProjectID, {string.Join(", ", values.Select(v => "@" + v.Name))})",
                        values.Append(("ChangeID", change.Id)).Append(("ProjectID", project.ObjectId)).Select(v => ("@" + v.Name, v.Value)).ToArray());
            }
            // For example, if A and B are stored and the project holds A and a new C, then A is
            // updated, C is inserted and B is deleted here.
            foreach (var removed in stored)
                Sql($"DELETE FROM {ChangeClass} WHERE ID = @id", ("@id", removed));
            // The project row gets the current UTC time and the four version numbers, again only
            // for columns the table has; if none are present the update is skipped.
            var projectColumns = Stubs.Data.SqlDb.Columns(ProjectClass);
            var projectValues = new (string Name, object Value)[]
            {
                ("LastUpdateDate", DateTime.UtcNow), ("MajorCurrentVersion", project.MajorCurrentVersion), ("MinorCurrentVersion", project.MinorCurrentVersion),
                ("MajorReleaseVersion", project.MajorReleaseVersion), ("MinorReleaseVersion", project.MinorReleaseVersion)
            }.Where(v => projectColumns.Contains(v.Name)).ToList();
            if (projectValues.Count > 0)
                Sql($"UPDATE {ProjectClass} SET {string.Join(", ", projectValues.Select(v => $"[{v.Name}] = @{v.Name}"))} WHERE [Expression-ObjectID] = @ProjectID",
                    projectValues.Append(("ProjectID", project.ObjectId)).Select(v => ("@" + v.Name, v.Value)).ToArray());
        }

        public void SyncProjectChangesWithProjectRecord(IEnumerable<IConfigurationProjectChange> changes, ConfigurationProjectRecord projectRecord, Guid userId)
        {
            // Works only on the record's loaded fragment table; nothing is written to the database
            // here.
            var table = projectRecord.Adapter.Source.GetFragmentTable(ChangeClass);
            var list = changes.ToList();
            var ids = new HashSet<Guid>(list.Select(c => c.Id));
            // Rows already marked Deleted are skipped because reading their current values throws.
            // ToList collects the matches before any row is deleted, so the Rows collection is not
            // changed while it is being enumerated.
            foreach (var row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && !ids.Contains(Stubs.Data.ValueConvert.To<Guid>(r["ID"]))).ToList())
                row.Delete();
            foreach (var change in list)
            {
                // An existing live row with the change's ID is reused; otherwise a new fragment
                // row is created and added to the record.
                var row = table.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && Stubs.Data.ValueConvert.To<Guid>(r["ID"]) == change.Id)
                          ?? projectRecord.Adapter.Source.AddFragment(ChangeClass, projectRecord.Adapter.Source.CreateFragment(ChangeClass));
                row["ID"] = change.Id;
                // Columns the table lacks are skipped, and each value is converted to its column's
                // DataType before assignment.
                foreach (var value in ChangeValues(change, userId).Where(v => table.Columns.Contains(v.Name)))
                    row[value.Name] = Stubs.Data.ValueConvert.ToColumn(value.Value, table.Columns[value.Name].DataType);
            }
        }

        public ExternalReference[] GetConflictActions(Guid projectObjectId)
        {
            var json = Sql($"SELECT ExternalReferenceResolution FROM {ProjectClass} WHERE [Expression-ObjectID] = @id", ("@id", projectObjectId)).Rows.Cast<DataRow>().Select(r => r[0] as string).FirstOrDefault();
            // A NULL, empty or whitespace-only column gives an empty array, and no deserialization
            // is attempted.
            return string.IsNullOrWhiteSpace(json) ? new ExternalReference[0] : JsonConvert.DeserializeObject<ExternalReference[]>(json);
        }

        /// <summary>
        /// A null array is stored as an empty JSON array, so GetConflictActions later reads it back
        /// as empty.
        /// </summary>
        public void UpdateConflictActions(Guid projectObjectId, ExternalReference[] actions) =>
            Sql($"UPDATE {ProjectClass} SET ExternalReferenceResolution = @json WHERE [Expression-ObjectID] = @id", ("@json", JsonConvert.SerializeObject(actions ?? new ExternalReference[0])), ("@id", projectObjectId));

        public (string BaseCi, Guid Id) GetLayoutTypeFromTemplateFragmentId(Guid templateFragmentId)
        {
            // The layout is the content widget whose Template column holds this fragment ID, and
            // the type name is looked up from that widget's object ID. When the lookup gives
            // Guid.Empty, the result is (null, Guid.Empty).
            var layoutId = Stubs.Data.ValueConvert.To<Guid>(Sql("SELECT [Expression-ObjectID] FROM PDRContentWidgetClassBase WHERE Template = @template", ("@template", templateFragmentId)).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault());
            return layoutId == Guid.Empty ? (null, Guid.Empty) : (GetObjectTypeName(layoutId), layoutId);
        }

        /// <summary>
        /// Goes from a template view's object ID to the template fragment that its Template column
        /// points at, then resolves the layout from that fragment.
        /// </summary>
        public (string BaseCi, Guid Id) GetLayoutTypeFromTemplateView(Guid templateViewObjectId) =>
            GetLayoutTypeFromTemplateFragmentId(Stubs.Data.ValueConvert.To<Guid>(Sql("SELECT Template FROM PDRContentWidgetTemplateViewClassBase WHERE [Expression-ObjectID] = @id", ("@id", templateViewObjectId)).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault()));

        /// <summary>
        /// Translates a template's object ID into its row ID, which is the value content widgets
        /// store in their Template column.
        /// </summary>
        public (string BaseCi, Guid Id) GetLayoutTypeFromTemplate(Guid templateObjectId) =>
            GetLayoutTypeFromTemplateFragmentId(Stubs.Data.ValueConvert.To<Guid>(Sql("SELECT ID FROM PDRContentWidgetTemplateClassBase WHERE [Expression-ObjectID] = @id", ("@id", templateObjectId)).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault()));

        /// <summary>The stored columns of a change (ChangedBy: the change's author, else the saving user).</summary>
        private static IEnumerable<(string Name, object Value)> ChangeValues(IConfigurationProjectChange change, Guid userId) => new (string, object)[]
        {
            ("ArtifactType", change.ArtifactType), ("Descriptor", change.Descriptor), ("SchemaName", change.SchemaName), ("ObjectId", change.ObjectId),
            ("ObjectIds", change.ObjectIds), ("ObjectName", change.ObjectName), ("Operation", change.Operation), ("Date", change.Date),
            ("ChangedBy", change.ChangedBy == Guid.Empty ? userId : change.ChangedBy), ("MajorPackageVersion", change.MajorPackageVersion),
            ("MinorPackageVersion", change.MinorPackageVersion), ("SchemaScriptBuild", change.SchemaScriptBuild), ("SchemaScriptMajor", change.SchemaScriptMajor),
            ("SchemaScriptMinor", change.SchemaScriptMinor), ("SchemaScriptName", change.SchemaScriptName), ("SchemaScriptType", change.SchemaScriptType),
            ("FullExport", change.FullExport), ("AlwaysFullImport", change.AlwaysFullImport)
        };

        /// <summary>
        /// A column missing from the row's table yields default(T), for example DateTime.MinValue
        /// for LastUpdateDate; a column that is present goes through the converter.
        /// </summary>
        private static T Value<T>(DataRow row, string column) => row.Table.Columns.Contains(column) ? Stubs.Data.ValueConvert.To<T>(row[column]) : default(T);
    }
}
