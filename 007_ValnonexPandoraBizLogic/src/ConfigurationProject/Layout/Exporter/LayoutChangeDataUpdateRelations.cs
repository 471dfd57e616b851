/*
 * Holds layout change data for the Post script type as an array of relation changes. Each change
 * is extended with the names of its inner and outer tables.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Pandora.Persistence.Contracts.Localization;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public class LayoutChangeDataUpdateRelations: LayoutChangeData
    {
        public override SchemaScriptType ScriptType
        {
            get { return SchemaScriptType.Post; }
        }

        public SolutionBuilderRelationChangeExt[] RelationChanges { get; set; }

        /// <summary>
        /// This extends the base relation change with two table names, InnerTable and OuterTable.
        /// Both are plain settable strings with no checks.
        /// </summary>
        public class SolutionBuilderRelationChangeExt : SolutionBuilderRelationChange
        {
            public string InnerTable { get; set; }
            public string OuterTable { get; set; }
        }
    }
}
