using System.Collections.Generic;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    /// <summary>
    /// Data definitions already fetched while a schema tree is built, keyed by definition id, so
    /// nodes of one tree share them instead of asking the server again.
    /// </summary>
    public class EntitySchemaCache
    {
        public IDictionary<string, SchemaDataDefinition> DataDefinitionCollection { get; } = new Dictionary<string, SchemaDataDefinition>();
    }
}
