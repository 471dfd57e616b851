/*
 * Builds the import, uninstall and final scripts for a configuration project change that targets
 * data objects of one schema type. ConfigurationProjectObjectChange carries the change, and
 * ScriptGeneratorObject reads it through _change. For each script the generator starts a new
 * stream writer, wraps an ObjectExporter around it, lets a lambda write the content, and turns the
 * stream into a SchemaChangeScript. A Create yields one script and a Delete one, while an Update
 * yields up to three, in this order: fragment adds, fragment deletes, field updates. Dependencies
 * are worked out only for creates, and each script is tagged SoBu or standard by a
 * case-insensitive match of the schema name against a fixed list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.BizLayer;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Licensing;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Azura.WebApplication.Models.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    /// <summary>
    /// Represents a change for objects (e.g. incident, ticket, contract) within a configuration project.
    /// </summary>
    public class ConfigurationProjectObjectChange : ConfigurationProjectChangeBase
    {
        /// <summary>
        /// Gets or sets the ID of the project.
        /// </summary>
        public Guid ProjectId { get; set; } = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationProjectObjectChange"/> class.
        /// </summary>
        public ConfigurationProjectObjectChange() : base(Guid.Empty)
        {
            // Both constructors fix the artifact type to Object, so an instance is classed as an
            // object change whichever constructor built it; this one also passes Guid.Empty to the
            // base as the id.
            ArtifactType = ConfigurationProjectChangeArtifactType.Object;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationProjectObjectChange"/> class with the specified ID.
        /// </summary>
        /// <param name="id">The ID of the change.</param>
        public ConfigurationProjectObjectChange(Guid id) : base(id)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.Object;
        }

        /// <summary>
        /// Gets the identifier of the change object.
        /// </summary>
        public override string Identifier => SchemaName + "|" + ObjectIds;

        /// <summary>
        /// Gets the JSON data of the change.
        /// </summary>
        public override object GetJsonData
        {
            get
            {
                // Create and Update return an array holding each sub-change's JSON data, Delete
                // carries no payload, and any other operation value throws.
                switch (Operation)
                {
                    case ConfigurationProjectChangeOperation.Update:
                    case ConfigurationProjectChangeOperation.Create:
                        // Gives null rather than an empty array when there are no sub-changes.
                        return SubChange.Any() ? SubChange.Select(c => c.GetJsonData).ToArray() : null;
                    case ConfigurationProjectChangeOperation.Delete:
                        return null;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// Represents the object change script generator.
    /// </summary>
    internal class ScriptGeneratorObject : ScriptGeneratorBase<ConfigurationProjectObjectChange>
    {
        // SoBu: Self Build Objects. Objects stored both as core object and extension.
        // The schema name must be saved in lower case
        private static readonly HashSet<string> SoBuTypeNames = new HashSet<string>(new[]
        {
            "PDRApplicationType",
            "PDRNavigationItemType",
            "PDRActionType",
            "PDRContentStructureType",
            "PDRControlDescriptorType",
            "PDRContentWidgetTypeDialog",
            "PDRContentWidgetTypeEmail",
            "PDRContentWidgetTypeLandingPage",
            "PDRContentWidgetTypeList",
            "PDRContentWidgetTypeObjectDetails",
            "PDRContentWidgetTypeWizard",
            "PDRContentWidgetTemplateType",
            "PDRContentWidgetTemplateViewType",
            "PDRDataQueryType",
            "PDRDataQueryFilterType",
            "SPSSecurityTypeRole",
            "SPSADDomainType",
            "PLBEActivationType",
            "SPSComplianceRuleType",
            "GDIEImportType",
            "PLSLWorkflowAssemblyLibraryType",
            "PLSLBinaryComponentType",
            "PLSLXamlComponentType",
            "PLSLWorkflowConfigurationType",
            "PLSLComponentCategoryType",
            "PLSLServiceTypeWebAPI",
            "PLSLWebServiceOperationType",
            "PDRThemeType",
            "PDRWidgetInstanceType",
            "PDRWidgetCategoryType"

        }.Select(s => s.ToLower()));

        /// <summary>
        /// Used only by GenerateFinalScriptForApplications to read the application row.
        /// </summary>
        private readonly IDbProvider _dbProvider;
        /// <summary>
        /// Handed to every ObjectExporter this class creates.
        /// </summary>
        private readonly IExportManager _exportManager;

        public ScriptGeneratorObject(IDependencyResolver resolver) : base(resolver)
        {
            // Both services are resolved once, when the generator is built, and reused for every
            // script.
            _exportManager = DependencyResolver.Get<IExportManager>();
            _dbProvider = DependencyResolver.Get<IDbProvider>();
        }

        protected override void CalcDependenciesInternal()
        {
            // Updates and deletes add no dependencies; only a created object must wait for its
            // type and related objects.
            if (_change.Operation != ConfigurationProjectChangeOperation.Create)
            {
                return;
            }

            // A failure to resolve the type id is swallowed, so the change gets no schema
            // dependency and processing goes on to the relation dependencies.
            try
            {
                var typeId = SchemaService.GetTypeIdByName(_change.SchemaName);
                _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaCi(typeId));
            }
            catch
            {
                // ignored
            }

            // This exporter is used here to get the data set the create would export, together
            // with the relations it reports as removed.
            var exporter = new ObjectExporter(StreamWriter, SchemaService, _exportManager);
            var dataSet = exporter.GetCreateObjectDataSet(_change.SchemaName, _change.ObjectId,
                _change.SubChange, out var removedRelations);

            // With no data set there is nothing to scan for related objects.
            if (dataSet == null)
            {
                return;
            }

            // The keys of the removed relations are gathered into a set and handed to the
            // dependency calculation for every related class of the schema.
            var keys = new HashSet<string>(removedRelations.Select(k => k.Key));

            var schema = SchemaService.GetType(_change.SchemaName);
            foreach (var relationInfo in schema.RelatedClasses)
            {
                CalDependenciesInDataSet(dataSet, relationInfo.InternalName, keys);
            }
        }

        /// <summary>
        /// Returns the change scripts.
        /// </summary>
        /// <returns>The change scripts.</returns>
        public override IEnumerable<SchemaChangeScript> GetScripts()
        {
            // The method is an iterator, so nothing below runs, including the switch and its
            // exception, until the caller starts enumerating.
            List<SchemaChangeScript> scripts = new List<SchemaChangeScript>();

            Guid projectId = _change == null ? Guid.Empty : _change.ProjectId;

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Create:
                    // Writes the whole object with all its sub-changes; AlwaysFullImport selects
                    // RunOnce instead of Data as the script type.
                    scripts.Add(GetChangeScript(exporter => exporter.SaveCreateObject(_change.SchemaName, _change.Objects, _change.SubChange, projectId), _change.AlwaysFullImport ? SchemaScriptType.RunOnce : SchemaScriptType.Data));
                    break;

                case ConfigurationProjectChangeOperation.Delete:
                    // A delete removes the listed objects in a single Delete-type script.
                    scripts.Add(GetChangeScript(exporter => exporter.SaveDeleteObject(_change.SchemaName, _change.Objects), SchemaScriptType.Delete));
                    break;

                case ConfigurationProjectChangeOperation.Update:
                    // Sub-changes that are creates, or for which GetMultiRelations is true for
                    // this schema, go to the fragment-add script.
                    var createAndRelationChanges = _change.SubChange.Where(c => c.Operation == ConfigurationProjectChangeOperation.Create || c.GetMultiRelations(SchemaService, _change.SchemaName));
                    // Both locals are captured by the lambda below and overwritten by the tuple
                    // from SaveCreateFragments. If there are no create or relation sub-changes,
                    // the lambda never runs, so dataCreated stays false and removedRelations stays
                    // empty.
                    Dictionary<string, Guid[]> removedRelations = new Dictionary<string, Guid[]>();
                    var dataCreated = false;
                    Action<ObjectExporter, IEnumerable<ConfigurationProjectChangeDetails>> exportChangeContent = (ObjectExporter ex, IEnumerable<ConfigurationProjectChangeDetails> c) =>
                    {
                        (dataCreated, removedRelations) = ex.SaveCreateFragments(_change.ObjectId ?? Guid.Empty, _change.SchemaName, c);
                    };

                    // GetSubChangeScript runs the lambda synchronously, so dataCreated and
                    // removedRelations are already set when the next lines read them. The script
                    // is named SchemaName plus "_AddFragments".
                    SchemaChangeScript createScript = GetSubChangeScript(exportChangeContent,
                        subChanges: createAndRelationChanges.ToList(),
                        scriptType: SchemaScriptType.Data,
                        scriptPrefix: "_AddFragments");

                    // The add script is built in any case but kept only when the exporter reported
                    // written data.
                    if (dataCreated)
                        scripts.Add(createScript);

                    var deleteChanges = _change.SubChange.Where(c => c.Operation == ConfigurationProjectChangeOperation.Delete);
                    // A delete script is needed either for deleted sub-changes or for relations
                    // that the fragment export removed. For the second case ignoreChanges is true,
                    // so the script is produced even when deleteChanges is empty.
                    if (deleteChanges.Any() || removedRelations.Any())
                    {
                        Action<ObjectExporter, IEnumerable<ConfigurationProjectChangeDetails>> deleteChangeContent = (ObjectExporter exporter,
                            IEnumerable<ConfigurationProjectChangeDetails> changes) =>
                        {
                            // Receives the removedRelations filled in by the add step, which is
                            // why the add script must be generated first.
                            exporter.SaveDeleteFragments(_change.SchemaName, _change.ObjectId ?? Guid.Empty, changes.ToArray(), removedRelations);
                        };

                        SchemaChangeScript deleteScript = GetSubChangeScript(deleteChangeContent,
                            subChanges: deleteChanges.ToList(),
                            scriptType: SchemaScriptType.Post, scriptPrefix: "_DeleteFragments", ignoreChanges: true);

                        // This null check is a guard only; with ignoreChanges set,
                        // GetSubChangeScript does not return null.
                        if (deleteScript != null)
                            scripts.Add(deleteScript);
                    }

                    // Each Update sub-change lands either in the fragment-add group or here,
                    // depending on the same GetMultiRelations check.
                    var updateChanges = _change.SubChange.Where(c => c.Operation == ConfigurationProjectChangeOperation.Update).Where(c => !c.GetMultiRelations(SchemaService, _change.SchemaName));

                    // dataCreated is reused: its earlier value was consumed at the add step, and
                    // here it becomes the result of SaveUpdateObject.
                    SchemaChangeScript updateScript = GetChangeScript(exporter =>
                    {
                        dataCreated = exporter.SaveUpdateObject(_change.SchemaName, _change.Objects, updateChanges, projectId);
                    }, SchemaScriptType.Update);

                    // The update script is dropped when the exporter wrote no data.
                    if (dataCreated)
                        scripts.Add(updateScript);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Filters out null entries before yielding the scripts in list order.
            foreach (var script in scripts.Where(s => s != null))
            {
                yield return script;
            }
        }

        /// <summary>
        /// Gets the sub-change script.
        /// </summary>
        /// <param name="exportChange">The export change action.</param>
        /// <param name="subChanges">The sub changes.</param>
        /// <param name="scriptType">The script type.</param>
        /// <param name="scriptPrefix">The script prefix.</param>
        /// <param name="ignoreChanges">if set to <c>true</c> the script is created even without sub-changes.</param>
        /// <returns>The script generated from the sub-changes.</returns>
        private SchemaChangeScript GetSubChangeScript(
            Action<ObjectExporter, IEnumerable<ConfigurationProjectChangeDetails>> exportChange,
            IEnumerable<ConfigurationProjectChangeDetails> subChanges,
            SchemaScriptType scriptType, string scriptPrefix = "", bool ignoreChanges = false)
        {
            // Without sub-changes, and unless ignoreChanges is set, the export action is never
            // called and no writer is started.
            if (subChanges.Any() || ignoreChanges)
            {
                // A fresh writer makes the script hold only this export's output.
                InitNewStreamWriter();

                var exporter = new ObjectExporter(StreamWriter, SchemaService, _exportManager);
                exportChange(exporter, subChanges);

                StreamWriter.Flush();
                // CreateScript flushes again, so the flush above is a second flush of the same
                // writer.
                return CreateScript(scriptType, _change.SchemaName + scriptPrefix);
            }
            return null;

        }

        /// <summary>
        /// Gets the change script.
        /// </summary>
        /// <param name="exportChange">The export change action.</param>
        /// <param name="scriptType">The type of the script.</param>
        /// <returns>The change script.</returns>
        private SchemaChangeScript GetChangeScript(Action<ObjectExporter> exportChange, SchemaScriptType scriptType)
        {
            // Same sequence as GetSubChangeScript, but with no sub-change check, so a script is
            // always produced.
            InitNewStreamWriter();

            var exporter = new ObjectExporter(StreamWriter, SchemaService, _exportManager);
            exportChange(exporter);

            StreamWriter.Flush();
            return CreateScript(scriptType, _change.SchemaName);
        }

        /// <summary>
        /// Creates the script.
        /// </summary>
        /// <param name="type">The type of the script.</param>
        /// <param name="name">The name of the script.</param>
        /// <returns>The script.</returns>
        private SchemaChangeScript CreateScript(SchemaScriptType type, string name)
        {
            StreamWriter.Flush();
            // The buffered bytes are copied into a separate MemoryStream rewound to the start, so
            // the returned script has its own buffer apart from the generator's stream.
            // CurrentStream must be a MemoryStream, or the cast throws.
            var bytes = ((MemoryStream)CurrentStream).ToArray();
            var stream = new MemoryStream(bytes);
            stream.Position = 0;
            return new SchemaChangeScript(stream, type, name,
                SchemaScriptMode.None, GetChangeObjectType());
        }

        /// <summary>
        /// Returns the uninstall scripts.
        /// </summary>
        /// <returns>The uninstall scripts.</returns>
        public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            // Runs only when enumeration starts, like the rest of this iterator.
            InitNewStreamWriter();
            var exporter = new ObjectExporter(StreamWriter, SchemaService, _exportManager);

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Create:
                    // A protected object is never uninstalled, and a null ObjectId is checked as
                    // Guid.Empty.
                    if (ProtectedObjectsChecker.IsProtected(_change.ObjectId ?? Guid.Empty))
                    {
                        break;
                    }
                    exporter.SaveDeleteObject(_change.SchemaName, _change.Objects);
                    StreamWriter.Flush();
                    // Unlike CreateScript, hands the current stream itself to the script instead
                    // of a copy.
                    yield return new SchemaChangeScript(CurrentStream, SchemaScriptType.Delete, _change.SchemaName + "_uninstall", SchemaScriptMode.None, GetChangeObjectType());
                    break;

                // Delete and Update yield no uninstall script.
                case ConfigurationProjectChangeOperation.Delete:
                    // Not uninstalling something that we are already deleting.
                    yield break;

                case ConfigurationProjectChangeOperation.Update:
                    yield break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The only final scripts come from the application-create case.
        /// </summary>
        public override IEnumerable<SchemaChangeScript> GetFinalScripts()
        {
            return GenerateFinalScriptForApplications();

        }

        /// <summary>
        /// Qualifies only for a Create whose schema name equals "PDRApplicationType" by ordinal,
        /// case-sensitive comparison, unlike the case-insensitive SoBu lookup.
        /// </summary>
        private IEnumerable<SchemaChangeScript> GenerateFinalScriptForApplications()
        {
            // We need to do this, because navigation item create will trigger an activation of the application. During import process we do not want to do that, since we will create an activation that will enable all user to use the application ...

            if (string.CompareOrdinal(_change.SchemaName, "PDRApplicationType") != 0 ||
                _change.Operation != ConfigurationProjectChangeOperation.Create)
            {
                yield break;
            }

            (Guid Id, Guid navItem) applicationData = _dbProvider.GetData<(Guid Id, Guid navItem)>("PDRApplicationClassBase",
                "ID, NavigationItem", $"[Expression-ObjectId] = '{_change.ObjectId}'",
                row => (
                Valnonex.Common.ConvertHelper.ParseGuid(row["ID"]),
                Valnonex.Common.ConvertHelper.ParseGuid(row["NavigationItem"]))).FirstOrDefault();

            // FirstOrDefault on a value tuple gives (Guid.Empty, Guid.Empty) when no row matches,
            // so a missing row and an unset navigation item both end here.
            if (applicationData.Id == Guid.Empty || applicationData.navItem == Guid.Empty)
            { 
                yield break;
            }

            InitNewStreamWriter();

            // Builds DataSet-style XML by hand with one PDRApplicationClassBase row holding only
            // ID and NavigationItem. The Guids are interpolated in their default hyphenated form.
            string script = $"<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" +
                            $"<NewDataSet>\r\n" +
                            $"\t<PDRApplicationClassBase>\r\n" +
                            $"\t\t<ID>{applicationData.Id}</ID>\r\n" +
                            $"\t\t<NavigationItem>{applicationData.navItem}</NavigationItem>\r\n" +
                            $"\t</PDRApplicationClassBase>\r\n" +
                            $"</NewDataSet>";


            StreamWriter.Write(script);

            StreamWriter.Flush();
            // Emitted as an Update script tagged SoBuObject directly, which matches what
            // GetChangeObjectType gives, since PDRApplicationType is in the SoBu list.
            yield return new SchemaChangeScript(CurrentStream, SchemaScriptType.Update, _change.SchemaName ?? "",
                SchemaScriptMode.None, ChangeObjectType.SoBuObject);

        }     
        
        private ChangeObjectType GetChangeObjectType()
        {
            // Lower-cases the schema name to match the set, which was lower-cased when built. For
            // example, "PDRThemeType" becomes "pdrthemetype", is found, and yields SoBuObject,
            // while any unlisted name yields StandardObject.
            return SoBuTypeNames.Contains(_change.SchemaName.ToLower()) ? ChangeObjectType.SoBuObject : ChangeObjectType.StandardObject;
        }
    }
}
