/*
 * Shapes an audience change into an anonymous object for JSON output, with enums as their integer
 * values and an empty operation-details object substituted when none is set.
 */
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public class ConfigurationProjectAudienceChangeDetails : ConfigurationProjectChangeDetails
    {
        public override object GetJsonData => new
        {
            AffectedArtifactType = (int) AffectedArtifactType,
            OperationDetails = OperationDetails ?? new ConfigurationProjectChangeOperationDetails(),
            Operation = (int) Operation,
            Data = Data,
            Id = Id
        };
    }
}
