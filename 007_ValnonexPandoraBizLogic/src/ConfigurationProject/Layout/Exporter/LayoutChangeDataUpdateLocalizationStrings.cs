/*
 * Holds layout change data for the Loc script type, together with the ids of the localization
 * strings it covers.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public class LayoutChangeDataUpdateLocalizationStrings : LayoutChangeData
    {
        public override SchemaScriptType ScriptType
        {
            get { return SchemaScriptType.Loc; }
        }

        public System.Guid[] LocalizationStrIds { get; set; }
    }
}
