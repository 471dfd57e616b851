/*
 * Produces install and uninstall data scripts for newly created workflow component objects, using
 * the object's released version. CalcDependenciesInternal registers the rows of each related class
 * for that object and version as created fragments. GetScripts exports the object with per-table
 * column exclusions and row filters, and then stores the version numbers, script name and skip
 * condition on the change. GetUninstallScripts writes delete statements that read the object list
 * and skip condition from the change. Both script methods are iterators, so their work runs only
 * when a caller enumerates them. Update and Delete produce no scripts, and any other non-Create
 * operation throws.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    internal class ScriptGeneratorWorkflow : ScriptGeneratorBase<ConfigurationProjectWorkflowChange>
    {
        private readonly IDbProvider _dbProvider;
        private readonly IGenericDataExporter _exporter;
        private readonly IExportManager _exportManager;
        private readonly ILog _logger;

        private const string TypeName = "PLSLXamlComponentType";

        /// <summary>
        /// Each entry gives a table, the columns left out of the export, and a row filter template
        /// whose {0} is replaced by the released version id; an empty template adds no filter.
        /// </summary>
        private readonly System.Collections.Generic.List<(string, string[], string)> _memberTablesExcludedAttributes = new System.Collections.Generic.List<(string, string[], string)>
        {
            ("PLSLXamlComponentClassVersion", new[] { "CreatedBy", "PublishedBy" }, @" ID='{0}'"),
            ("PLSLXamlComponentClassVersionResource", new string[] {}, @" Version='{0}'"),
            ("PLSLComponentClassBase", new[] { "CreatedBy", "LockedBy", "LockedDate" }, ""),
            ("PLSLWorkflowComponentClassCommon", new[] { "WorkflowConfiguration"}, ""),
            ("PLSLXamlComponentClassBase", new string[]{}, ""),
            ("SPSCommonClassBase",  new []{"Responsible", "Security-CostCenter", "Security-Location", "Security-OU", "SourceProcess" }, ""),
            ("PLSLXamlComponentClassStep", new string[]{}, @" Version='{0}'"),
        };

        public ScriptGeneratorWorkflow(IDependencyResolver resolver)
            : base(resolver)
        {
            _exporter = DependencyResolver.Get<IGenericDataExporter>();
            _dbProvider = DependencyResolver.Get<IDbProvider>();
            _exportManager = DependencyResolver.Get<IExportManager>();
            _logger = DependencyResolver.Get<ILog>();
        }

        protected override void CalcDependenciesInternal()
        {
            // Only a Create that carries an object id has dependencies to register.
            if (_change.Operation !=
                ConfigurationProjectChangeOperation.Create ||
                !_change.ObjectId.HasValue)
            {
                return;
            }
            
            var objectType = SchemaService.GetType(TypeName);

            var releasedVersionId = _dbProvider.GetUnsecureData(
                "PLSLXamlComponentClassBase",
                "ReleasedVersion",
                $"[Expression-ObjectId]='{_change.ObjectId.Value}'",
                r => r.IsNull("ReleasedVersion") ? Guid.Empty : (Guid)r["ReleasedVersion"]).FirstOrDefault();

            // An object with no released version contributes no dependency fragments.
            if (releasedVersionId == Guid.Empty)
            {
                return;
            }

            foreach (var relatedClassInfo in objectType.RelatedClasses)
            {
                var dd = SchemaService.GetDataDefinitionByName(relatedClassInfo.InternalName);

                // Example: for PLSLXamlComponentClassVersion and released version V, the template
                // becomes " ID='V'", and the next line wraps it as "[Expression-ObjectId] = 'O'
                // AND ( ID='V')"; an empty template leaves only the object id condition.
                var whereClause = string.Format( _memberTablesExcludedAttributes.Find(w=>w.Item1 == dd.MainTableName).Item3, releasedVersionId);
               
                whereClause = $"[Expression-ObjectId] = '{_change.ObjectId.Value}'" + (string.IsNullOrEmpty(whereClause) ? "" : " AND (" + whereClause + ")");

                var memberRows = _dbProvider.GetUnsecureData(dd.MainTableName, "ID", whereClause);
                // Each returned row id is recorded as a created fragment under the data
                // definition's name.
                AddCreatedFragments(memberRows, dd.Name);
            }
        }
        
        public override System.Collections.Generic.IEnumerable<SchemaChangeScript> GetScripts()
        {
            if (!_change.ObjectId.HasValue)
            {
                // Without an object id, enumeration ends and no script is yielded.
                yield break;
            }
            
            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Update:
                case ConfigurationProjectChangeOperation.Delete:
                    yield break;
                    
                case ConfigurationProjectChangeOperation.Create:
                    // A fresh stream is started for each enumeration, and GenerateScript writes
                    // the export into it.
                    InitNewStream();
                    GenerateScript();
                    break;
                    
                default:
                    throw new NotSupportedException("Unsupported change operation");
            }

            // Reached only for Create; a null script name is turned into an empty string here.
            yield return new SchemaChangeScript(
                CurrentStream,
                SchemaScriptType.Data,
                _change.SchemaScriptName ?? "",
                SchemaScriptMode.None,
                ChangeObjectType.SoBuObject);
        }

        public override System.Collections.Generic.IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            if (!_change.ObjectId.HasValue)
            {
                yield break;
            }
            
            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Update:
                case ConfigurationProjectChangeOperation.Delete:
                    yield break;
                    
                case ConfigurationProjectChangeOperation.Create:
                    // Protected objects get no uninstall script.
                    if (ProtectedObjectsChecker.IsProtected(_change.ObjectId.GetValueOrDefault()))
                    {
                        yield break;
                    }
                    InitNewStream();
                    GenerateUninstallScript();
                    break;
                    
                default:
                    throw new NotSupportedException("Unsupported change operation");
            }

            // The uninstall name reuses the script name that GenerateScript stored on the change;
            // if that name is null, the concatenation gives "_uninstall".
            yield return new SchemaChangeScript(
                CurrentStream,
                SchemaScriptType.Delete,
                _change.SchemaScriptName + "_uninstall",
                SchemaScriptMode.None,
                ChangeObjectType.SoBuObject);
        }

        private void GenerateScript()
        {
            if (!_change.ObjectId.HasValue)
            {
                throw new Exception("workflow change without object id, cannot generate script!");
            }

            var releasedVersionId = _dbProvider.GetUnsecureData(
                "PLSLXamlComponentClassBase",
                "ReleasedVersion",
                $"[Expression-ObjectId]='{_change.ObjectId.Value}'",
                r => r.IsNull("ReleasedVersion") ? Guid.Empty : (Guid)r["ReleasedVersion"]).FirstOrDefault();

            if (releasedVersionId == Guid.Empty)
            {
                // In this case nothing is exported, and none of the change's script fields are
                // set.
                _logger.Warning($"Workflow change with object id {_change.ObjectId} is not released. Unable to generate the script to included it to the package.");
                return;
            }

            int schemaScriptBuild = 0;
            string scriptName = string.Empty;
            string skipCondition = string.Empty;
            _exporter.ExportObject(CurrentStream,
                TypeName,
                new[] { _change.ObjectId.Value },
                _memberTablesExcludedAttributes.Select(t => new ObjectExportOptions(t.Item1, t.Item2, string.Format(t.Item3, releasedVersionId), new string[] { }))
                .ToArray(),
                (set) =>
                {
                    // The exported base row's CurrentVersion is overwritten with ReleasedVersion,
                    // so the script carries the released version as the current one.
                    set.Tables["PLSLXamlComponentClassBase"].Rows[0]["CurrentVersion"] = set.Tables["PLSLXamlComponentClassBase"].Rows[0]["ReleasedVersion"];
                    // The minor version of the first exported version row becomes the build
                    // number, or 0 when it is null.
                    schemaScriptBuild = set.Tables["PLSLXamlComponentClassVersion"].Rows[0].IsNull("MinorVersion") ? 0 : (int)set.Tables["PLSLXamlComponentClassVersion"].Rows[0]["MinorVersion"];
                    // The name is the type name plus the component's Name; for a component named X
                    // it is "PLSLXamlComponentType_X".
                    scriptName = "PLSLXamlComponentType_" + set.Tables["PLSLComponentClassBase"].Rows[0]["Name"]?.ToString();
                    var workflowType = set.Tables["PLSLComponentClassBase"].Rows[0].IsNull("Type") ? 0 : (int)set.Tables["PLSLComponentClassBase"].Rows[0]["Type"];
                    var integrationContextType = set.Tables["PLSLXamlComponentClassBase"].Rows[0].IsNull("IntegrationContext") ? 0 : (int)set.Tables["PLSLXamlComponentClassBase"].Rows[0]["IntegrationContext"];
                    // Only this pair of Type and IntegrationContext values gets a skip condition.
                    // It matches this object id only where no SVMChangeTemplateClassBase row
                    // references the workflow. Other cases keep an empty condition.
                    if (4 == workflowType && 10001 == integrationContextType)
                    {
                        skipCondition = $"NOT EXISTS(SubQuery(SVMChangeTemplateClassBase AS t,t.ID,base.RelatedPLSLXamlComponentClassBase.ID = t.Workflow)) AND ID='{_change.ObjectId.Value}'";
                    }
                }
            );
            _change.SchemaScriptMajor = 2;
            _change.SchemaScriptMinor = 1;
            // A build number already set on the change is kept; only a null one takes the exported
            // minor version.
            _change.SchemaScriptBuild ??= schemaScriptBuild;
            _change.SchemaScriptName = scriptName;
            _change.FullExport = true;
            // The skip condition is stored for GenerateUninstallScript, which passes it on to the
            // delete statements.
            _change.SkipCondition = skipCondition;
        }
        
        private void GenerateUninstallScript()
        {
            if (!_change.ObjectId.HasValue)
            {
                throw new Exception("workflow change without object id, cannot generate script!");
            }

            // The writer is created after InitNewStream, so the delete text goes to the stream
            // that GetUninstallScripts yields.
            InitNewStreamWriter();

            var objectExporter = new ObjectExporter(
                StreamWriter,
                SchemaService,
                _exportManager);

            objectExporter.SaveDeleteObject(
                _change.SchemaName,
                _change.Objects,
                _change.SkipCondition);
            // Flushing pushes any text still buffered in the writer out before the caller wraps
            // CurrentStream in the uninstall script.
            StreamWriter.Flush();
        }
    }
}
