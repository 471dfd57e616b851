/*
 * Extends the change order pair with the schema name, export state, script build, artifact type,
 * operation code and any ordering error messages.
 */
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ChangeOrderDetails : ChangeOrderData
    {
        public string SchemaName { get; set; }
        public bool IsExported { get; set; }
        public int? SchemaScriptBuild { get; set; }
        public string[] OrderingErrors { get; set; }
        public int ArtifactType { get; set; }

        [Service("PDRConfigurationProjectPickupOperation")]
        public int Operation { get; set; }
    }
}
