using System;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    /// <summary>Scripts that create, update or delete rows of a pickup list in a package.</summary>
    public interface IPickupDataExporter
    {
        GenerateSchemaScriptResult GenerateCreatePickupDataScript(string pickupName, string fragmentsWhereExpression = null);

        GenerateSchemaScriptResult GenerateUpdatePickupDataScript(string pickupName, Guid[] pickupDataFragmentIds);

        GenerateSchemaScriptResult GenerateDeletePickupDataScript(string pickupName, Guid[] pickupDataFragmentIds);
    }
}
