/*
 * Builds install and uninstall scripts for a single configuration item change held in the base
 * class field _change. CalcDependenciesInternal records what the change creates and which related
 * data definitions it depends on. GetScripts and GetUninstallScripts look the item up by name when
 * the operation is not Delete. They write XML through a ConfigurationItemExporter into the base
 * Writer and yield it as a type script. Create-like installs may add a second, SQL post script of
 * role permissions. Writer and CurrentStream are reset by InitNewXmlWriter or InitNewStream before
 * each script is written, so a script's stream must be filled before the next reset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;

using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Schema.Export;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
    internal class ScriptGeneratorCi : ScriptGeneratorBase<ConfigurationProjectCiChange>
    {
        /// <summary>
        /// Used only by AddedRolePermissions, to read the rule rows already stored for this item.
        /// </summary>
        private readonly IDbProvider _dbProvider;

        public ScriptGeneratorCi(IDependencyResolver resolver)
            : base(resolver)
        {
            _dbProvider = resolver.Get<IDbProvider>();
        }

        /// <summary>
        /// A Delete records nothing. A Create or full export records the item's creation and a
        /// dependency on every distinct related class. A plain Modify depends only on related
        /// classes whose names were added as data definitions in its sub-changes.
        /// </summary>
        protected override void CalcDependenciesInternal()
        {
            if (_change.Operation == ConfigurationProjectChangeOperation.Delete)
            {
                //Nothing to do here
                return;
            }

            IConfigurationItem schemaItem = SchemaService.GetConfigurationItemByName(_change.SchemaName);

            if (_change.Operation == ConfigurationProjectChangeOperation.Create || _change.FullExport)
            {
                _change.Creates.Add(ChangeObjectDescriptor.CreateForSchemaCi(schemaItem.ID));

                foreach (
                    Guid relatedClassId in
                        schemaItem.RelatedClasses.Select(dd => dd.ID).Distinct())
                {
                    _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(relatedClassId));
                }
            }
            else // Modify
            {
                // Both sides are lower-cased, so the match ignores case. For example, a
                // DataDefinition Create sub-change with Data "Person" matches a related class
                // named "PERSON", while a related class "Address" with no such sub-change adds no
                // dependency.
                var addedDd = new HashSet<string>(_change.SubChange.Where(c =>
                    c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinition &&
                    c.Operation == ConfigurationProjectChangeOperation.Create).Select(c => c.Data.ToLower()).Distinct());
                foreach (
                    Guid relatedClassId in
                    schemaItem.RelatedClasses.Where(dd => addedDd.Contains(dd.Name.ToLower())).Select(dd => dd.ID).Distinct())
                {
                    _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(relatedClassId));
                }
            }
        }

        /// <summary>
        /// This is an iterator, so the lookup and export only run once the caller enumerates it. It
        /// yields the type script first, then at most one permission post script.
        /// </summary>
        public override IEnumerable<SchemaChangeScript> GetScripts()
        {

            /* To get a schema item, it must be found new by its name */
            IConfigurationItem schemaItem = null;
            
            // A Delete is written from the change's ObjectId and SchemaName alone, so the item is
            // not looked up and schemaItem stays null.
            if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
            {
                schemaItem = SchemaService.GetConfigurationItemByName(_change.SchemaName);
                if (schemaItem == null) throw new ArgumentException("Cannot generate script for configuration item " + _change.SchemaName + ", no configuration item found with this name.");
            }

            InitNewXmlWriter();

            var exporter = new ConfigurationItemExporter(Writer, SchemaService);

            // This stays None except for a partial Modify, whose exported diff is marked Merge.
            SchemaScriptMode forceMode = SchemaScriptMode.None;
            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Modify:
                    // A Modify with FullExport falls through to a full create export. This matches
                    // the "_create" suffix that ScriptName gives it.
                    if (!_change.FullExport)
                    {
                        exporter.SaveUpdateSchema(schemaItem, _change.SubChange);
                        forceMode = SchemaScriptMode.Merge;
                        break;
                    }
                    /* else:go on to create */
                    goto case ConfigurationProjectChangeOperation.Create;
                case ConfigurationProjectChangeOperation.Create:
                    exporter.SaveCreateSchema(schemaItem);
                    break;
                case ConfigurationProjectChangeOperation.Delete:
                    exporter.SaveDeletion(_change.ObjectId, _change.SchemaName);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Flushing pushes the buffered XML into CurrentStream before that stream is handed to
            // the script.
            Writer.Flush();

            yield return new SchemaChangeScript(CurrentStream, SchemaScriptType.Type, ScriptName, forceMode, ChangeObjectType.Schema);

            // Permission scripts follow only full creates (Create, or Modify with FullExport);
            // partial modifies and deletes get none.
            if ((_change.Operation == ConfigurationProjectChangeOperation.Create)
                || ((_change.FullExport) && (_change.Operation == ConfigurationProjectChangeOperation.Modify)))
            {
                // A fresh stream keeps the permission SQL out of the stream already yielded with
                // the type script.
                InitNewStream();

                // Add missing Role permisions
                if (AddedRolePermissions(schemaItem))
                {
                    // For a schema "Person" being created, this script is named
                    // "Person_create_permission".
                    yield return new SchemaChangeScript(CurrentStream, SchemaScriptType.Post, ScriptName+"_permission", SchemaScriptMode.None, ChangeObjectType.UserObject);
                }
            
            }
        }

        /// <summary>
        /// Reads the PLSCTypeRule rows whose Type is this item's ID and writes one guarded INSERT
        /// per row to CurrentStream. It returns false, writing nothing, when no rows are found.
        /// Each tuple holds the row's ObjectId, ID and the Delete, Insert, Read and Write values,
        /// in that order.
        /// </summary>
        private bool AddedRolePermissions(IConfigurationItem ci)
        {
            // Rows whose Expression-ObjectID equals this value are left out by the query filter
            // below.
            string emptyCi = "77D0396F-79B1-45FE-921C-F43EAF3B1845";

            var addedPermissions = _dbProvider.GetUnsecureData("PLSCTypeRule", "[Expression-ObjectID] as ObjectId, ID, [Delete], [Insert], [Read], [Write]",
                String.Format("[Type]='{0}' and [Expression-ObjectID] <> '{1}'", ci.ID, emptyCi),
            new Func<DataRow, (Guid, Guid, int, int, int, int)>(
                    row => (
                        (Guid)row["ObjectId"],
                        (Guid)row["ID"],
                        (int)row["Delete"],
                        (int)row["Insert"],
                        (int)row["Read"],
                        (int)row["Write"]
                        )));

            // With no rows nothing is written, and GetScripts then yields no permission script.
            if (addedPermissions.Length == 0) return false;

            StringBuilder sb = new StringBuilder();

            foreach (var p in addedPermissions)
            {
                Guid userObjectId = p.Item1;
                Guid permissionId = p.Item2;
                int delete = p.Item3;
                int insert = p.Item4;
                int read = p.Item5;
                int write = p.Item6;

                // The insert runs only if the role row exists in SPSSecurityTypeRole and no rule
                // for this role and type is present yet. Running the script again therefore adds
                // no duplicate rule.
                sb.AppendFormat(@"IF (EXISTS(SELECT * FROM dbo.[SPSSecurityTypeRole] WHERE ID='{0}'))
BEGIN
	if (NOT EXISTS(SELECT * FROM dbo.PLSCTypeRule WHERE [Expression-ObjectID]='{0}' and [Type]='{1}'))
	BEGIN
		INSERT INTO dbo.PLSCTypeRule (UsedInTypeSPSSecurityTypeRole, [Type], ID, [Delete], [Insert], [Read], [Write])
			VALUES ('{0}', '{1}', '{2}', {3}, {4}, {5}, {6})
	END
END

", userObjectId, ci.ID, permissionId, delete, insert, read, write);

            }

            // The writer is left undisposed, because disposing a StreamWriter closes its
            // underlying stream, and CurrentStream is handed on to the returned script.
            StreamWriter sw = new StreamWriter(CurrentStream);
            sw.Write(sb.ToString());
            sw.Flush();
            return true;
        }

        /// <summary>
        /// Yields at most one script, which undoes the install. A partial Modify exports the
        /// reversed sub-changes, and a Create, whether plain or from a full-export Modify, exports
        /// a deletion. A Delete yields nothing.
        /// </summary>
        public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            IConfigurationItem schemaItem = null;

            if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
            {
                schemaItem = SchemaService.GetConfigurationItemByName(_change.SchemaName);
                if (schemaItem == null) throw new ArgumentException("Cannot generate script for configuration item " + _change.SchemaName + ", no configuration item found with this name.");
            }

            InitNewXmlWriter();

            var exporter = new ConfigurationItemExporter(Writer, SchemaService);
            SchemaScriptMode forceMode = SchemaScriptMode.None;

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Modify:
                    if (!_change.FullExport)
                    {
                        /* Take in account the type protection here */
                        Guid typeId = _change.ObjectId.GetValueOrDefault();
                        // A protected type that is not customizable gets no uninstall script for a
                        // partial modify.
                        if (ProtectedObjectsChecker.IsTypeProtected(typeId) && !ProtectedObjectsChecker.IsTypeCustomizable(typeId)) yield break;

                        // Attribute sub-changes are dropped when the link from this type to the
                        // named class is protected, and all other kinds are kept. For example, of
                        // two reversed attribute changes, one on a protected class and one on an
                        // unprotected class, only the second is exported.
                        var changeDetails =
                            ConfigurationProjectChangeDetails.GetUninstallChangesFromInstallChanges(_change.SubChange).Where(
                                c =>
                                    c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.Attribute
                                    || !ProtectedObjectsChecker.IsTypeToClassProtected(typeId, SchemaService.GetClassIdFromName(c.Data))
                            ).ToArray();

                        // When the filter removes every change, no script is produced.
                        if (changeDetails.Length == 0) yield break;

                        exporter.SaveUpdateSchema(schemaItem, changeDetails);
                        forceMode = SchemaScriptMode.Merge;
                        break;
                    }
                    /* else:go on to create */
                    goto case ConfigurationProjectChangeOperation.Create;
                case ConfigurationProjectChangeOperation.Create:
                    // The creation of a protected type is never undone.
                    if (ProtectedObjectsChecker.IsTypeProtected(_change.ObjectId.GetValueOrDefault())) yield break;
                    exporter.SaveDeletion(_change.ObjectId, _change.SchemaName);
                    break;
                case ConfigurationProjectChangeOperation.Delete:
                    yield break; // Nothing to do here, because it's a creation uninstall script
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Writer.Flush();

            // For a partial modify of "Person", this yields "Person_update_uninstall".
            yield return new SchemaChangeScript(CurrentStream, SchemaScriptType.Type, ScriptName + "_uninstall",
                forceMode, ChangeObjectType.Schema);

        }


        #region Helper
        /// <summary>
        /// Appends a suffix chosen from the operation: "Person" gives "Person_update" for a partial
        /// Modify, "Person_create" for a Create or full-export Modify, and "Person_delete" for a
        /// Delete.
        /// </summary>
        private string ScriptName
        {
            get
            {
				string name = _change.SchemaName;
                string suffix;
                switch (_change.Operation)
                {
                    case ConfigurationProjectChangeOperation.Modify:
                        suffix = _change.FullExport ? "_create" : "_update";
                        break;
                    case ConfigurationProjectChangeOperation.Create:
                        suffix = "_create";
                        break;
                    case ConfigurationProjectChangeOperation.Delete:
                        suffix = "_delete";
                        break;
                    default: 
                        throw new ArgumentOutOfRangeException();
                }
                return name + suffix;
            }
        }
        #endregion

    }
}
