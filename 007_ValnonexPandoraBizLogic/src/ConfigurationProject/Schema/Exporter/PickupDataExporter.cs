/*
 * Builds script text for the rows of a pickup data table, for creating, updating or deleting them.
 * Each method starts with an empty ScriptItems list, returns it unchanged when the name, the
 * pickup or the IDs are missing, and otherwise adds at most one string. Creation reads row IDs
 * through the database provider and exports those fragments as UTF-8 XML through the export
 * manager. Update and deletion instead build one change record per given ID and let the change
 * session repository generate the script. The schema service checks that the pickup exists and,
 * for updates, supplies its column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.BizLogic.Core.Services;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;


namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class PickupDataExporter : IPickupDataExporter
    {
        private readonly IDbProvider _dbProvider;
        private readonly IExportManager _exportManager;
        private readonly ISolutionBuilderChangeSessionRepository _changeSessionRepository;
        private readonly ISchemaService _schemaService;

        public PickupDataExporter(IExportManager exportManager, IDbProvider dbProvider, ISolutionBuilderChangeSessionRepository changeSessionRepository, ISchemaService schemaService)
        {
            _exportManager = exportManager;
            _dbProvider = dbProvider;
            _changeSessionRepository = changeSessionRepository;
            _schemaService = schemaService;
        }

        public GenerateSchemaScriptResult GenerateCreatePickupDataScript(string pickupName, string fragmentsWhereExpression = null)
        {
            GenerateSchemaScriptResult result = new GenerateSchemaScriptResult
            {
                ScriptItems = new List<string>()
            };

            if (string.IsNullOrWhiteSpace(pickupName))
                return result;

            // The pickup name serves as the entity type and ID is the column read; the optional
            // filter is passed through unchanged. Each row becomes a fragment that holds only its
            // ID.
            var data = _dbProvider.GetData(pickupName, "ID", fragmentsWhereExpression,
                row => new EntityFragment
                {
                    EntityType = pickupName,
                    Id = ConvertHelper.ParseGuid(row["ID"], Guid.Empty)
                });

            // The query is materialized once, so the emptiness check and the export see the same
            // rows; no rows means no script.
            var fragments = data.ToArray();

            if (fragments.Length == 0)
                return result;

            // Exports all fragment columns and writes references as absolute IDs.
            var fragmentData =
                _exportManager.ExportXml(
                    fragments,
                    ExportOptions.ExportAllFragmentColumns | ExportOptions.AbsoluteReferenceIds);

            // A null or empty export adds no item and leaves the list empty.
            if (fragmentData != null && fragmentData.Length > 0)
            {
                result.ScriptItems.Add(Encoding.UTF8.GetString(fragmentData));
            }

            return result;
        }

        public GenerateSchemaScriptResult GenerateUpdatePickupDataScript(string pickupName,
            Guid[] pickupDataFragmentIds)
        {
             GenerateSchemaScriptResult result = new GenerateSchemaScriptResult
            {
                ScriptItems = new List<string>()
            };

            // Both checks must pass before the data definition is fetched by name.
            if (string.IsNullOrWhiteSpace(pickupName)||!_schemaService.PickupExists(pickupName))
                return result;

            if (pickupDataFragmentIds == null || pickupDataFragmentIds.Length == 0)
                return result;

            var classObj = _schemaService.GetDataDefinitionByName(pickupName);

            // Every ID gets the same column list: the attributes that are non-null, not basic, not
            // virtual and backed by a database column. For example, three IDs yield three Update
            // changes with identical Attributes.
            var fragments = pickupDataFragmentIds.Select(fragment => new SolutionBuilderFragmentChange
            {
                Attributes = classObj.AttributeTable.Where(attr => attr != null && !attr.IsBasicAttribute && !attr.IsVirtual && attr.DbColumnName != null).Select(attr => attr.DbColumnName).ToArray(),
                ChangeType = SolutionBuilderChangeType.Update,
                Id = fragment,
                SchemaName =  pickupName
            }).ToArray();

            // All changes go to one repository call, so the list gets exactly one script.
            result.ScriptItems.Add(_changeSessionRepository.GenerateUpdateScriptForFragments(fragments));

            return result;
        }

        public GenerateSchemaScriptResult GenerateDeletePickupDataScript(string pickupName,
            Guid[] pickupDataFragmentIds)
        {
            GenerateSchemaScriptResult result = new GenerateSchemaScriptResult
            {
                ScriptItems = new List<string>()
            };

            if (string.IsNullOrWhiteSpace(pickupName) || !_schemaService.PickupExists(pickupName))
                return result;

            if (pickupDataFragmentIds == null || pickupDataFragmentIds.Length == 0)
                return result;

            // Deletions carry no attribute list; only the ID, the change type and the pickup name
            // are set.
            var fragments = pickupDataFragmentIds.Select(fragment => new SolutionBuilderFragmentChange
            {
                ChangeType = SolutionBuilderChangeType.Delete,
                Id = fragment,
                SchemaName = pickupName
            }).ToArray();

            result.ScriptItems.Add(_changeSessionRepository.GenerateDeleteScriptForObjects(fragments));

            return result;
        }
    }
}
