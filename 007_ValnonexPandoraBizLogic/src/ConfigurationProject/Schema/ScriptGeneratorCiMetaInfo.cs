/*
 * Builds the install and uninstall XML schema scripts for a configuration item's meta info change,
 * choosing create, update or delete output from the change's operation and its FullExport flag.
 * Dependency calculation registers the schema CI as created for Create changes and adds nothing
 * for deletes. GetScripts and GetUninstallScripts each look up the configuration item by schema
 * name (except on Delete), start a fresh XML writer, let ConfigurationItemMetaInfoExporter write
 * into it, flush, and wrap the current stream in a SchemaChangeScript. GetScripts yields one
 * script, while the uninstall path yields at most one. Both share the base-class state _change,
 * Writer and CurrentStream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Schema;
using Valnonex.Contracts.Schema;
using Valnonex.DataLayer.Schema;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
    internal class ScriptGeneratorCiMetaInfo :
        ScriptGeneratorBase<ConfigurationProjectCiMetaInfoChange>
    {
        private readonly IDbProvider _dbProvider;

        public ScriptGeneratorCiMetaInfo(IDependencyResolver resolver) : base(resolver)
        {
            _dbProvider = resolver.Get<IDbProvider>();
        }
        
        protected override void CalcDependenciesInternal()
        {
            // Deletes return before the name lookup, so no dependency is recorded for them.
            if (_change.Operation == ConfigurationProjectChangeOperation.Delete)
            {
                // Dependency for deleting meta info: the CI matrix table column (there are some limitations if the schema
                // was already deleted (component using the table first has to be deleted).
                // But: as the meta info is always delete before CIs and prio list, we do not have to care about that
                return;
            }

            IConfigurationItem ci = SchemaService.GetConfigurationItemByName(_change.SchemaName);

            // Only Create records the schema CI's ID in _change.Creates; an Update performs the
            // lookup but adds nothing.
            if (_change.Operation == ConfigurationProjectChangeOperation.Create)
            {
                _change.Creates.Add(ChangeObjectDescriptor.CreateForSchemaCi(ci.ID));
            }
        }

        public override IEnumerable<SchemaChangeScript> GetScripts()
        {
            // ci stays null for Delete, and in that case only the SaveDeletion overload taking the
            // object id and name is called.
            IConfigurationItem ci = null;

            if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
            {
                ci = SchemaService.GetConfigurationItemByName(_change.SchemaName);
                if (ci == null)
                {
                    throw new ArgumentException("Cannot generate script for configuration item " + _change.SchemaName + ", no configuration item found with this name.");
                }
            }

            // The writer must be initialised before the exporter is built, because the exporter is
            // handed the current Writer.
            InitNewXmlWriter();

            var exporter = new ConfigurationItemMetaInfoExporter(
                ci,
                _change.MetaInfos,
                Writer);

            // forceMode is never changed here, so every script carries SchemaScriptMode.None.
            SchemaScriptMode forceMode = SchemaScriptMode.None;

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Create:
                    exporter.SaveCreateSchema(ci);

                    break;
                // A full-export Update is written as a complete create schema, the same as Create.
                // This guarded case is tested before the plain Update case below.
                case ConfigurationProjectChangeOperation.Update when _change.FullExport:
                    exporter.SaveCreateSchema(ci);
                    break;
                case ConfigurationProjectChangeOperation.Update:
                    exporter.SaveUpdateSchema(ci);
                    break;
                case ConfigurationProjectChangeOperation.Delete:
                    exporter.SaveDeletion(_change.ObjectId, _change.SchemaName);

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Flush so that all written XML is in CurrentStream before the stream is wrapped in
            // the script.
            Writer.Flush();
            yield return new SchemaChangeScript(
                CurrentStream,
                SchemaScriptType.Type,
                ScriptName,
                forceMode,
                ChangeObjectType.Schema);

            // This runs only when the caller resumes the iterator after the yield. For Create and
            // full-export Update it starts a new stream.
            if (_change.Operation == ConfigurationProjectChangeOperation.Create ||
                _change.FullExport && _change.Operation == ConfigurationProjectChangeOperation.Update)
            {
                InitNewStream();
            }
        }

        public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            IConfigurationItem ci = null;

            if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
            {
                ci = SchemaService.GetConfigurationItemByName(_change.SchemaName);
                if (ci == null)
                {
                    throw new ArgumentException("Cannot generate script for configuration item " + _change.SchemaName + ", no configuration item found with this name.");
                }
            }

            InitNewXmlWriter();

            var exporter = new ConfigurationItemMetaInfoExporter(
                ci,
                _change.MetaInfos,
                Writer);

            var forceMode = SchemaScriptMode.None;

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Create:
                case ConfigurationProjectChangeOperation.Update when _change.FullExport:
                    // A null ObjectId becomes 0 through GetValueOrDefault before the protection
                    // check. For unprotected types, the uninstall of a create writes a deletion of
                    // the whole schema.
                    if (ProtectedObjectsChecker.IsTypeProtected(_change.ObjectId.GetValueOrDefault()))
                    {
                        // nothing to do
                        yield break;
                    }

                    // create full script
                    exporter.SaveDeletion();
                    break;
                case ConfigurationProjectChangeOperation.Update:
                    // A plain Update is skipped when its type is protected and not customizable.
                    // Otherwise its sub-changes are filtered before anything is written.
                    var typeId = _change.ObjectId.GetValueOrDefault();

                    // protected check must be done before subChange check, else the exporter works on an empty class
                    if (ProtectedObjectsChecker.IsTypeProtected(typeId) && !ProtectedObjectsChecker.IsTypeCustomizable(typeId))
                    {
                        // nothing to do
                        yield break;
                    }

                    // Converts the install sub-changes into their uninstall counterparts and drops
                    // CI-to-class relation changes whose type/class pair is protected, resolving
                    // c.Data as a class name. Relation changes to unprotected classes and all
                    // other artifact types are kept.
                    var changeDetails =
                        ConfigurationProjectChangeDetails.GetUninstallChangesFromInstallChanges(
                                _change.SubChange)
                            .Where(c => c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.ValnonexRelCiToClass ||
                                        !ProtectedObjectsChecker.IsTypeToClassProtected(typeId, SchemaService.GetClassIdFromName(c.Data)))
                            .ToArray();

                    // If filtering leaves no sub-changes, no uninstall script is produced.
                    if (changeDetails.Length == 0)
                    {
                        // nothing to do
                        yield break;
                    }

                    exporter.SaveUpdateSchema(ci);
                    break;
                // Undoing a delete produces no uninstall script.
                case ConfigurationProjectChangeOperation.Delete:
                    // nothing to do
                    yield break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Writer.Flush();
            // The uninstall script reuses the install name with "_uninstall" appended and is
            // tagged SoBuObject rather than Schema.
            yield return new SchemaChangeScript(
                CurrentStream,
                SchemaScriptType.Type,
                ScriptName + "_uninstall",
                forceMode,
                ChangeObjectType.SoBuObject);
        }

        /// <summary>
        /// Derives the script name from the operation. For example, schema "Server" gives
        /// "Server_behavior_update" for a plain Update, "Server_behavior_create" for Create or a
        /// full-export Update, and "Server_behavior_delete" for Delete.
        /// </summary>
        private string ScriptName
        {
            get
            {
                var name = _change.SchemaName;

                switch (_change.Operation)
                {
                    case ConfigurationProjectChangeOperation.Create:
                        return name + "_behavior_create";
                    case ConfigurationProjectChangeOperation.Update:
                        return name + (_change.FullExport ? "_behavior_create" : "_behavior_update");
                    case ConfigurationProjectChangeOperation.Delete:
                        return name + "_behavior_delete";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
